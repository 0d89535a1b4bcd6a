/*
 * Attribute holding a display label string for serialized fields.
 */
using UnityEngine;

public class LabelAttribute : PropertyAttribute {
    public readonly string Label;

    public LabelAttribute(string label) {
        Label = label;
    }
}
