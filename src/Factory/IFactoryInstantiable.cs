namespace Factory
{
    /// <summary>
    ///     Defines a class that can be instantiated by a factory.
    /// </summary>
    public interface IFactoryInstantiable<in TSetArguments>
    {
        /// <summary>
        ///     Sets the arguments for the instance after instantiation.
        /// </summary>
        /// <param name="arguments">The arguments to set.</param>
        void Set(TSetArguments arguments);
    }
}
