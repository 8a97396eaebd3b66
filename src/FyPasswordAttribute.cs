/*
 * Field-only marker attribute with no data, for a property drawer to detect.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class FyPasswordAttribute : PropertyAttribute
{
}
