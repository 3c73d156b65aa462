// Stand-in for the studio's shared library: VoDeck<T>, a shuffled card deck with a draw cursor.
using System.Collections.Generic;

namespace Galnefen.Deck
{
    /// <summary>
    /// Cards in order with a draw cursor. With removeDraws a drawn card leaves the deck; without it the cursor
    /// advances and the deck reshuffles once it runs past the end. An empty deck draws default(T).
    /// </summary>
    public class VoDeck<T>
    {
        private readonly List<T> cards = new List<T>();
        private int cursor;

        public bool removeDraws { get; set; }

        /// <summary>Cards in the deck (with removeDraws: the cards not drawn yet).</summary>
        public int count => cards.Count;

        /// <summary>Appends to the undrawn end of the deck.</summary>
        public void Add(T card)
        {
            cards.Add(card);
        }

        /// <summary>Removes the first occurrence; no-op if absent.</summary>
        public void Remove(T card)
        {
            var index = cards.IndexOf(card);
            if (index < 0) return;
            cards.RemoveAt(index);
            if (index < cursor) cursor--;
        }

        /// <summary>Fisher-Yates with UnityEngine.Random; resets the cursor.</summary>
        public void Shuffle()
        {
            for (var i = cards.Count - 1; i > 0; i--)
            {
                var j = UnityEngine.Random.Range(0, i + 1);
                (cards[i], cards[j]) = (cards[j], cards[i]);
            }
            cursor = 0;
        }

        public T Draw()
        {
            if (cards.Count == 0) return default;
            if (cursor >= cards.Count) Shuffle();

            var card = cards[cursor];
            if (removeDraws) cards.RemoveAt(cursor);
            else cursor++;
            return card;
        }
    }
}
