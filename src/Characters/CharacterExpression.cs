namespace BeastBreaker.Characters
{
    /// <summary>
    /// Facial expressions a character portrait can show.
    /// </summary>
    public enum CharacterExpression
    {
        Neutral = 0,
        Happy = 1,
        Sad = 2,
        Angry = 3,
        Surprised = 4,
        Determined = 5,
        Worried = 6,
    }
}
