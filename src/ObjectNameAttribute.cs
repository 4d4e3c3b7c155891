/*
 * Tags a string field with the asset type it names.
 */
using System;
using UnityEngine;

public class ObjectNameAttribute : PropertyAttribute {
	public Type type;

	public ObjectNameAttribute(Type _type) {
		type = _type;
	}
}
