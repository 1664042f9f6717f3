/// <summary>
    /// Commom base class of all object that implements <see cref="IDestroyed"/> interface.
    /// </summary>
    public class DestroyedNotifierA : IDestroyed
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DestroyedNotifierA"/> class.
        /// </summary>
        public DestroyedNotifierA()	{ }


        /// <summary>
        /// Occurs when object is destroyed. 
        /// </summary>
        public event System.EventHandler<System.EventArgs> Destroyed;

        /// <summary>
        /// Determines an object is destroyed.
        /// </summary>
        public bool IsDestroyed { get; protected set; }


        /// <summary>
        /// Raises the destroyed.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="args">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        public void RaiseDestroyed(object source, System.EventArgs args)
        {
            // The flag is set before handlers run, so they already see IsDestroyed as true.
            // Subscribers are kept afterwards, and calling again raises the event again.
            this.IsDestroyed = true;
            if (this.Destroyed != null)
                this.Destroyed(this, System.EventArgs.Empty);
        }
    }
