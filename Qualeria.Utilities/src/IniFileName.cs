using System;
using System.Collections.Generic;
using System.IO;

namespace Qualeria.Utilities
{
    /// <summary>
    /// Reads an INI file ([Section] and key=value lines, ';' or '#' comments). Section and key
    /// names are compared without regard to case.
    /// </summary>
    public class IniFileName
    {
        private readonly Dictionary<string, Dictionary<string, string>> _sections = new Dictionary<string, Dictionary<string, string>>( StringComparer.OrdinalIgnoreCase );

        public IniFileName( string path )
        {
            Dictionary<string, string> section = null;
            foreach ( var rawLine in File.ReadAllLines( path ) )
            {
                var line = rawLine.Trim();
                if ( line.Length == 0 || line.StartsWith( ";" ) || line.StartsWith( "#" ) )
                {
                    continue;
                }

                if ( line.StartsWith( "[" ) && line.EndsWith( "]" ) )
                {
                    var name = line.Substring( 1, line.Length - 2 ).Trim();
                    if ( !_sections.TryGetValue( name, out section ) )
                    {
                        section = new Dictionary<string, string>( StringComparer.OrdinalIgnoreCase );
                        _sections.Add( name, section );
                    }
                    continue;
                }

                var index = line.IndexOf( '=' );
                if ( section != null && index > 0 )
                {
                    section[line.Substring( 0, index ).Trim()] = line.Substring( index + 1 ).Trim();
                }
            }
        }

        /// <summary>
        /// The value of the key in the section, or null when either is missing.
        /// </summary>
        public string GetEntryValue( string section, string key )
        {
            if ( _sections.TryGetValue( section, out var entries ) && entries.TryGetValue( key, out var value ) )
            {
                return value;
            }

            return null;
        }
    }
}
