using System;

namespace BrateRel.Shared.Core.Attributes
{
    /// <summary>
    /// Code annotations for static analysis; they carry no behaviour at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class NotNullAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class CanBeNullAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class ItemNotNullAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class ItemCanBeNullAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class NoEnumerationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class UsedImplicitlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PublicAPIAttribute : Attribute { }

    /// <summary>
    /// Marks a property whose value must not be written to logs in plain text.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SecurePropertyAttribute : Attribute { }

    /// <summary>
    /// Marks a property that is bookkeeping beside the model's data, not part of it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class BookkeepingAttribute : Attribute { }

    /// <summary>
    /// Marks the enum value used when nothing is installed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NonInstalledValueAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContractAnnotationAttribute : Attribute
    {
        public ContractAnnotationAttribute(string contract, bool forceFullStates = false)
        {
            Contract        = contract;
            ForceFullStates = forceFullStates;
        }

        public string Contract { get; }
        public bool ForceFullStates { get; }
    }

    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Delegate)]
    public sealed class StringFormatMethodAttribute : Attribute
    {
        public StringFormatMethodAttribute(string formatParameterName)
        {
            FormatParameterName = formatParameterName;
        }

        public string FormatParameterName { get; }
    }
}
