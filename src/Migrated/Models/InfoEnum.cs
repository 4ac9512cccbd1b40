/*
 * Base for class-based enumerations. Subclasses expose public static instances that carry a string
 * value, a value type, a description and an optional parent, and GetAll finds those instances by
 * reflection. Equality and ordering compare the string value. Subclasses report their referenced
 * class name, enumeration kind and menu kind.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public abstract class InfosEnum : System.IComparable
{
    public enum EnumerationType
    {
        Data,
        Style
    }
    public enum InfosType
    {
        String,
        Float,
        Integer,
        Image,
        Color,
        ImageArray,
        StringArray,
        FloatArray,
        Node,
        NodeArray,
        Vector2,
        Vector3,
        Vector4,
        Boolean,
        Video,
        Font,
        Mesh
    };

    public enum MenuType
    {
        Template,
        Module,
        Main,
        Popup,
        MenuItem,
        Breadcrumb,
        MapObject,
        Other
    }

    public string Value { get; private set; }
    public InfosType Type { get; private set; }
    public string Description { get; private set; }
    public InfosEnum Parent;
    protected InfosEnum(string name, InfosType type, string desc, InfosEnum pParent = null)
    {
        Value = name;
        Type = type;
        Description = desc;
        Parent = pParent;
    }

    public override string ToString()
    {
        return Value;
    }

    /// <summary>
    /// Reads only public static fields declared on T itself, so inherited fields are left out and
    /// every such field must hold a T or the cast fails.
    /// </summary>
    public static IEnumerable<T> GetAll<T>() where T : InfosEnum
    {
        var fields = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);

        return fields.Select(f => f.GetValue(null)).Cast<T>();
    }

    /// <summary>
    /// Equal only when both objects have the same runtime type and the same Value; a different
    /// subclass with the same Value is not equal.
    /// </summary>
    public override bool Equals(object obj)
    {
        var other = obj as InfosEnum;

        if (other == null)
            return false;

        var sameType = GetType().Equals(obj.GetType());
        var sameValue = this.Value.Equals(other.Value);

        return sameType && sameValue;
    }

    /// <summary>
    /// Orders by Value; other must be an InfosEnum or the cast throws.
    /// </summary>
    public int CompareTo(object other)
    {
        return this.Value.CompareTo(((InfosEnum)other).Value);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public abstract string GetRefClassName();
    public abstract EnumerationType GetEnumType();
    public abstract MenuType GetMenuType();
}
