/*
 * Describes one saved workspace: id, name, time added, grid size in columns and rows, and a layout
 * string.
 */
using System;

namespace Ixvanix.Models.Models
{
    public class Workspace
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public DateTime Added { get; set; }
        public int Columns { get; set; }
        public int Rows { get; set; }
        public string Layout { get; set; }

        /// <summary>
        /// Text form is Name, which is null until a name is assigned.
        /// </summary>
        public override string ToString()
        { 
            return Name;
        }
    }
}
