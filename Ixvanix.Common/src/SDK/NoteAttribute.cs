using System;

namespace Ixvanix.Common.SDK
{
    /// <summary>
    /// Defines the Note for class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class NoteAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NoteAttribute" /> class.
        /// </summary>
        /// <param name="note">The note.</param>
        public NoteAttribute(string note)
        {
            // Only one note per class, since AllowMultiple is false.
            Note = note;
        }

        /// <summary>
        /// Gets the note.
        /// </summary>
        /// <value>
        /// The note.
        /// </value>
        public string Note { get; set; }
    }
}
