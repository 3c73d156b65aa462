using System;
using BeastBreaker.AssetManagement;
using UnityEngine;

namespace BeastBreaker.Characters
{
    /// <summary>
    /// A character portrait with one sprite per expression.
    /// </summary>
    public class CharacterSpriteCollection : MonoBehaviour
    {
        [Serializable]
        public class ExpressionSprite
        {
            public CharacterExpression expression;
            public Sprite sprite;
        }

        public SpriteRenderer portrait;
        public ExpressionSprite[] expressions;

        /// <summary>
        /// Group that loads made for this portrait are counted in.
        /// </summary>
        public BBAssetGroup assetGroup { get; set; }

        /// <summary>
        /// Shows the expression's sprite when one is set up.
        /// </summary>
        public void SetExpression(CharacterExpression expression, bool instant, bool show)
        {
            foreach (var entry in expressions)
            {
                if (entry.expression == expression)
                {
                    portrait.sprite = entry.sprite;
                    break;
                }
            }
            portrait.enabled = show;
        }
    }
}
