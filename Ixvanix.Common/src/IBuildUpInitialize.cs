namespace Ixvanix.Common
{
    /// <summary>
    /// Defines that when all initializations are completed and every component has been woken up
    /// , lastly OnBuiltUp method will be called.
    /// </summary>
    public interface IBuildUpInitialize
    {
        /// <summary>
        /// Called when [built up].
        /// </summary>
        void OnBuiltUp();
    }
}
