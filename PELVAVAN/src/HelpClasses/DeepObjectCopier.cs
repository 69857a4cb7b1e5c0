using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace PELVAVAN.HelpClasses
{
    /// <summary>
    /// https://social.msdn.microsoft.com/Forums/en-US/e2f4ce46-3ece-4f41-bf3f-154c3b259442/how-to-deep-copy-the-objects-i-e-complete-copy-of-the-object-and-its-type?forum=csharpgeneral
    /// </summary>
    public static class DeepObjectCopier
    {
        /// <summary>
        /// Performs a deep copy on the provided object.
        /// </summary>
        /// <typeparam name="T">The type of the source object.</typeparam>
        /// <param name="source">The object to copy.</param>
        /// <returns>A deep copy of the source object.</returns>
        /// <remarks>
        /// The value of the provided object is not modified.
        /// The object must be marked as serializable.
        /// </remarks>
        /// <exception cref="SerializationException">Thrown if the object is not serializable.</exception>
        /// <exception cref="ArgumentException">Thrown if the provided object is not marked as serializable.</exception>
        public static T Clone<T>(T source)
        {
            // The check is on the declared type T, not on the runtime type of source.
            if (!typeof(T).IsSerializable) throw new ArgumentException("The type must be serializable.", "source");

            // Из-за того, что некоторые объекты игнорируют равенство
            if (object.ReferenceEquals(source, null))
                return default(T);

            IFormatter formatter = new BinaryFormatter();
            Stream stream = new MemoryStream();
            using (stream)
            {
                formatter.Serialize(stream, source);
                // The stream must be rewound to the start before deserializing what was just
                // written.
                stream.Seek(0, SeekOrigin.Begin);
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
