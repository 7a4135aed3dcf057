/*
 * Declares attribute types that attach editor-facing metadata to classes and fields: headers,
 * descriptions and notes for classes, comment text for fields, and extra hints such as slider
 * ranges and point colors. They only store the values passed to their constructors, in
 * protected-set properties or public fields; no logic runs here. Field attributes derive from
 * NTExposedPropertyAttribute, so each variant also carries the base Comment, HiddenFlag and
 * ReverseFlag.
 */
using System;
using UnityEngine;

public class NTExposedArrayPropertyAttribute : NTExposedPropertyAttribute
{
	public NTExposedArrayPropertyAttribute()
	{
	}
	public NTExposedArrayPropertyAttribute(string comment)
		: base(comment)
	{
	}
}

/// <summary>
/// Limited to classes and structs; the field-level attributes in this file declare no
/// AttributeUsage, so the C# defaults apply to them.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
public class NTExposedClassAttribute : Attribute
{
	/// <summary>
	/// Every constructor sets Header, since the longer ones chain through this one before adding
	/// Description and then Note.
	/// </summary>
	public NTExposedClassAttribute(string header)
	{
		Header = header;
	}
	public NTExposedClassAttribute(string header, string description)
		: this(header)
	{
		Description = description;
	}
	public NTExposedClassAttribute(string header, string description, string note)
		: this(header, description)
	{
		Note = note;
	}
	public string Header
	{
		get;
		protected set;
	}
	public string Description
	{
		get;
		protected set;
	}
	public string Note
	{
		get;
		protected set;
	}
}

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
public class NTExposedClassRequirementsAttribute : Attribute
{
	/// <summary>
	/// With exactly one string argument, C# overload resolution picks the non-params constructor
	/// below, which builds the same one-element array.
	/// </summary>
	public NTExposedClassRequirementsAttribute(params string[] requirements)
	{
		Requirements = requirements;
	}
	public NTExposedClassRequirementsAttribute(string requirement)
	{
		Requirements = new string[] { requirement };
	}
	public string[] Requirements
	{
		get;
		protected set;
	}
}

public class NTExposedEnumMaskPropertyAttribute : NTExposedPropertyAttribute
{
	public NTExposedEnumMaskPropertyAttribute()
	{
	}
	public NTExposedEnumMaskPropertyAttribute(string comment)
		: base(comment)
	{
	}
}

public class NTExposedPointAttribute : NTExposedPropertyAttribute
{
	/// <summary>
	/// Colors arrive as three floats because attribute arguments must be compile-time constants and
	/// a Color cannot be one; new Color(r, g, b) gives alpha 1. The default is yellow here and
	/// magenta on the world point attributes.
	/// </summary>
	public Color PointColor = Color.yellow;
	public NTExposedPointAttribute()
	{
	}
	public NTExposedPointAttribute(string comment)
		: base(comment)
	{
	}
	public NTExposedPointAttribute(float r, float g, float b)
	{
		PointColor = new Color(r, g, b);
	}
	public NTExposedPointAttribute(float r, float g, float b, string comment)
		: base(comment)
	{
		PointColor = new Color(r, g, b);
	}
}

public class NTExposedPointArrayAttribute : NTExposedPropertyAttribute
{
	public Color PointColor = Color.yellow;
	public NTExposedPointArrayAttribute()
	{
	}
	public NTExposedPointArrayAttribute(string comment)
		: base(comment)
	{
	}
	public NTExposedPointArrayAttribute(float r, float g, float b)
	{
		PointColor = new Color(r, g, b);
	}
	public NTExposedPointArrayAttribute(float r, float g, float b, string comment)
		: base(comment)
	{
		PointColor = new Color(r, g, b);
	}
}

public class NTExposedPropertyAttribute : Attribute
{
	public NTExposedPropertyAttribute()
	{

	}
	public NTExposedPropertyAttribute(string comment)
	{
		Comment = comment;
	}
	/// <summary>
	/// HiddenFlag holds a member name as a string, paired with ReverseFlag; the orbit camera passes
	/// "AllowZoom" with false for its Min and Max distances.
	/// </summary>
	public NTExposedPropertyAttribute(string comment, string hiddenFlag, bool reverseFlag)
		: this(comment)
	{
		HiddenFlag = hiddenFlag;
		ReverseFlag = reverseFlag;
	}
	public string Comment
	{
		get;
		protected set;
	}
	public string HiddenFlag
	{
		get;
		protected set;
	}
	public bool ReverseFlag
	{
		get;
		protected set;
	}
}

public class NTExposedSliderAttribute : NTExposedPropertyAttribute
{
	/// <summary>
	/// Min and Max are stored as given, with no check that min is below max.
	/// </summary>
	public NTExposedSliderAttribute(float min, float max)
	{
		Min = min;
		Max = max;
	}
	/// <summary>
	/// This constructor does not chain to base(comment), so Comment is assigned through its
	/// protected setter instead.
	/// </summary>
	public NTExposedSliderAttribute(float min, float max, string comment)
		: this(min, max)
	{
		Comment = comment;
	}
	public float Min
	{
		get;
		protected set;
	}
	public float Max
	{
		get;
		protected set;
	}
}

public class NTExposedIntSliderAttribute : NTExposedPropertyAttribute
{
	public NTExposedIntSliderAttribute(int min, int max)
	{
		Min = min;
		Max = max;
	}
	public NTExposedIntSliderAttribute(int min, int max, string comment)
		: this(min, max)
	{
		Comment = comment;
	}
	public int Min
	{
		get;
		protected set;
	}
	public int Max
	{
		get;
		protected set;
	}
}

public class NTExposedWorldPointAttribute : NTExposedPropertyAttribute
{
	public Color PointColor = Color.magenta;
	public NTExposedWorldPointAttribute()
	{
	}
	public NTExposedWorldPointAttribute(string comment)
		: base(comment)
	{
	}
	public NTExposedWorldPointAttribute(float r, float g, float b)
	{
		PointColor = new Color(r, g, b);
	}
	public NTExposedWorldPointAttribute(float r, float g, float b, string comment)
		: base(comment)
	{
		PointColor = new Color(r, g, b);
	}
}

public class NTExposedWorldPointArrayAttribute : NTExposedPropertyAttribute
{
	public Color PointColor = Color.magenta;
	public NTExposedWorldPointArrayAttribute()
	{
	}
	public NTExposedWorldPointArrayAttribute(string comment)
		: base(comment)
	{
	}
	public NTExposedWorldPointArrayAttribute(float r, float g, float b)
	{
		PointColor = new Color(r, g, b);
	}
	public NTExposedWorldPointArrayAttribute(float r, float g, float b, string comment)
		: base(comment)
	{
		PointColor = new Color(r, g, b);
	}
}
