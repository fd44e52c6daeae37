namespace TimeKeeper.Infrastructure
{
    /// <summary>
    /// Very simple abstract factory interface
    /// </summary>
    public interface IFactory<T>
    {
        T Create();
        /// <summary>
        /// Takes back an instance from Create so the factory can release it.
        /// </summary>
        void Destroy(T instance);
    }
}
