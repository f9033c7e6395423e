namespace Qualeria.Utilities
{
    public static class Getter
    {
        /// <summary>
        /// Reads a property, or a dotted property path such as "Owner.Name", by reflection. Gives null
        /// when an object on the way is null or has no such property.
        /// </summary>
        public static object GetPropertyOfObject( object obj, string propertyPath )
        {
            foreach ( var name in propertyPath.Split( '.' ) )
            {
                if ( obj == null )
                {
                    return null;
                }

                var property = obj.GetType().GetProperty( name );
                if ( property == null )
                {
                    return null;
                }

                obj = property.GetValue( obj, null );
            }

            return obj;
        }

        /// <summary>
        /// A hash code combined from the hash codes of both values (null counts as 0).
        /// </summary>
        public static int GetCombinedHashCode( this object first, object second )
        {
            unchecked
            {
                return ( 17 * 31 + ( first?.GetHashCode() ?? 0 ) ) * 31 + ( second?.GetHashCode() ?? 0 );
            }
        }
    }
}
