namespace BeastBreaker.DebugTools
{
    /// <summary>
    /// A command of the debug view; one button per tool.
    /// </summary>
    public abstract class DebugTool
    {
        protected DebugToolViewController viewController;

        protected DebugTool(DebugToolViewController viewController)
        {
            this.viewController = viewController;
        }

        public abstract string name { get; }
        public abstract bool isToggle { get; }
        public abstract void Execute();
    }
}
