/*
 * An empty PropertyAttribute that acts only as a marker on fields.
 */
using UnityEngine;

public class EnumFlagsAttribute : PropertyAttribute
{
}
