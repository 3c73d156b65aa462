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
        public CharacterExpression expression { get; private set; }
        public bool isInstant { get; private set; }
        public bool isVisible { get; private set; }

        /// <summary>
        /// Stores the expression and shows its sprite when one is set up.
        /// </summary>
        public void SetExpression(CharacterExpression expression, bool instant, bool show)
        {
            this.expression = expression;
            isInstant = instant;
            isVisible = show;

            if (portrait == null) return;
            if (expressions != null)
            {
                foreach (var entry in expressions)
                {
                    if (entry != null && entry.expression == expression)
                    {
                        portrait.sprite = entry.sprite;
                        break;
                    }
                }
            }
            portrait.enabled = show;
        }
    }
}
