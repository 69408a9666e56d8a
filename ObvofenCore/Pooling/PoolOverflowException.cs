namespace Obvofen.Core.Pooling
{
	using System;

    /// <summary>
	///     Object Pool Exception.  This error is thrown when the Object Pool has reached it's
	///     maximum given size.
    /// </summary>
    public class PoolOverflowException : Exception
    {
        /// <summary>
        ///     Default constructor used to create a new instance of the PoolOverflowException class.
        /// </summary>
		/// <param name="poolCapacity">The pool capacity.</param>
        public PoolOverflowException(int poolCapacity)
            : base("The projectile pool's capacity is not large enough [" + poolCapacity + " capacity]")
        {
            // The capacity is kept only inside the base message text, so a handler that needs the
            // number must read it from Message, not from a property.
            return;
        }
    }
}
