/// <summary>
    /// Represents a base exception for all game exceptions.
    /// </summary>
    public class GameException : System.Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GameException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public GameException(string message, System.Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="GameException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public GameException(string message)
            : base(message)
        { }
    }
