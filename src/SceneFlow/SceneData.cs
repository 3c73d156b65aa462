using System.Collections.Generic;
using System.Linq;

namespace Shared
{
    /// <summary>The objects handed from one scene to the next, looked up by type.</summary>
    public class SceneData
    {
        private readonly List<object> items;

        public SceneData(params object[] items)
        {
            this.items = (items ?? new object[0]).Where(x => x != null).ToList();
        }

        public IReadOnlyList<object> allItems => items;

        public T GetData<T>() where T : class
        {
            return items.OfType<T>().FirstOrDefault();
        }
    }
}
