/*
 * Reads or stores a named property through reflection, and lets a parent property, named by the
 * property's compare attribute, take the place of the incoming value. A constant property is
 * returned untouched unless overrideConstant is set. Only string arrays reach the comparison:
 * other values arrive there as null, so a long[] input never passes it.
 */
using Cytavan.Models.Attributes;
using System.Reflection;

namespace Cytavan.Models.Helpers
{
    public partial class CompareProperyManager
    {
        /// <summary>
        /// Element 0 of the compare attribute names the parent property and element 1 is an
        /// optional marker string. Example without a marker: input ["en","de"], own ["de"] and
        /// parent ["en"] pass the comparison, so the property is cleared and the input is returned.
        /// </summary>
        public object? GetOrSavePropertyValue<T>(T obj, string propertyName, object? inValue, bool overrideConstant = false)
        {
            object? parentValue = null;

            PropertyInfo? propertyInfo = typeof(T).GetProperty(propertyName);

            var comparePropertyAttr = this.GetComparePropertyAttribute(propertyInfo!, nameof(CompareProperty));
            var constantAttr = propertyInfo?.GetCustomAttribute(typeof(ConstantAttribute));

            if(constantAttr != null && !overrideConstant)
            {
                return propertyInfo?.GetValue(obj);
            }

            if(comparePropertyAttr != null)
            {
                string parent = (string?)comparePropertyAttr[0] ?? throw new Exception("Parent value could not been found!");

                parentValue = this.GetPropertyValue(parent, obj);
            }

            if (this.CompareStringProperties(inValue as string[], propertyInfo!.GetValue(obj) as string[], parentValue as string[], comparePropertyAttr?[1]))
            {
                propertyInfo.SetValue(obj, parentValue != null ? null : inValue);

                return inValue ?? parentValue;
            }

            // With no input but a parent value, the property is cleared and the parent's value is
            // returned instead.
            if (comparePropertyAttr is not null && parentValue != null && inValue == null)
            {
                propertyInfo.SetValue(obj, null);
                return parentValue;
            }
            else
            {
                propertyInfo.SetValue(obj, inValue);
                return inValue;
            }
        }

        public object? GetPropertyValue<T>(string propertyName, T parent)
        {
            return typeof(T).GetProperty(propertyName)?.GetValue(parent);
        }

        /// <summary>
        /// First throws on an empty own array. With a marker, the result is true only when own
        /// starts with null, there is no parent value, and the input contains the marker.
        /// </summary>
        private bool CompareStringProperties(string[]? inValue, string[]? ownValue, string[]? parentValue, object? optionarg)
        {
            if(inValue == null)
            {
                return false;
            }

            if(optionarg as string != null)
            {
                return ownValue != null && ownValue.First() == null && parentValue == null && inValue.Contains((string)optionarg);
            }

            return ownValue != null && inValue != null && inValue.Contains(ownValue.First()) && parentValue != null && ownValue.First() != null && !(parentValue?.Contains(ownValue.First()) ?? false);
        }
    }
}
