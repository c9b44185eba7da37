// Stand-in for Xamarin.Forms (not served here): styles, setters and resource dictionaries.
using System;
using System.Collections.Generic;

namespace Xamarin.Forms
{
    [ContentProperty("Setters")]
    public class Style
    {
        public Type TargetType { get; set; }
        public Style BasedOn { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        // Setter values go where the element has no local value (BasedOn first, then this style's own).
        internal void Apply(BindableObject target)
        {
            BasedOn?.Apply(target);
            foreach (var s in Setters) target.SetFromStyle(s.Property, s.Value);
        }
    }

    [ContentProperty("Value")]
    public class Setter
    {
        public string Property { get; set; }
        public object Value { get; set; }
    }

    // Keyed resources; an implicit Style (no x:Key) is keyed by its TargetType's full name.
    public class ResourceDictionary : Dictionary<string, object>
    {
        public void Add(Style implicitStyle) => Add(implicitStyle.TargetType.FullName, implicitStyle);
    }
}
