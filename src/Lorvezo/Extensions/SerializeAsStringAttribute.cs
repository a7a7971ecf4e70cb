namespace Lorvezo.Extensions
{
    /// <summary>
    /// The string representation to use in the editor.
    /// </summary>
    public enum StringRepresentation
    {
        /// <summary>
        /// Member names are the styles the attribute can ask for; each maps onto one of the To*
        /// conversions in StringExtensions.
        /// </summary>
        LowerCase,
        UpperCase,
        PascalCase,
        CamelCase,
        SnakeCase,
        ScreamingSnakeCase,
        KebabCase,
        ScreamingKebabCase,
    }

    /// <summary>
    /// The case (in)sensitivity that should be used during comparison with the value defined in this attribute
    /// </summary>
    public enum StringCase
    {
        /// <summary>
        /// Only declared here; the attribute below holds no StringCase field, so nothing shown
        /// reads it.
        /// </summary>
        Sensitive,
        Insensitive,
    }

    /// <summary>
    /// Serialize this enum type as a string in the editor's inspector.
    /// Useful of Enum types as Unity by default serializes by their number.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Enum,
        Inherited = false, AllowMultiple = false)]
    public class SerializeAsStringAttribute : System.Attribute
    {
        /// <summary>
        /// Representation that should be displayed in the string's backing editor representation
        /// E.g.: ScreamingSnakeCase, Uppercase, etc.
        /// </summary>
        public readonly StringRepresentation Repr;

        /// <summary>
        /// Serialize this enum type as a string in the editor's inspector.
        /// Useful of Enum types as Unity by default serializes by their number.
        /// </summary>
        public SerializeAsStringAttribute(StringRepresentation repr)
        {
            // Readonly and set once, so an enum's chosen representation cannot change after the
            // attribute is built.
            Repr = repr;
        }
    }
}
