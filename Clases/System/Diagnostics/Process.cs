/*
 * Declares an empty internal Process class, with only a parameterless constructor, inside the
 * System.Diagnostics namespace.
 */
using System.Data.SqlTypes;
using System.Diagnostics;

using Newtonsoft.Json;
using System.Xml.Serialization;


namespace System.Diagnostics {
    class Process {
        public Process() { }
    }
}
