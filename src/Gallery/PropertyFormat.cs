/*
 * Formats a property value can take, numbered 0 to 6 in declaration order, from Fraction to
 * Base64.
 */
namespace DalroNia.Gallery {
	using System;
	
	
	using DalroNia.Common;
	using DalroNia.Configuration;
	using DalroNia.Caching;
	
	public enum PropertyFormat
	{
		Fraction = 0,
		Decimal = 1,
		DateTime = 2,
		String = 3,
		StripWhitespace = 4,
		Unicode = 5,
		Base64 = 6,
	}

}
