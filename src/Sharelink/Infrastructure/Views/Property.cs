namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// A single value held as a binding context, read through the path "Name".
    /// </summary>
    public class Property<T>
    {
        public Property(T name)
        {
            Name = name;
        }

        public T Name { get; }
    }
}
