/*
 * Checks Json.Parse and Json.Encode: a sample object is parsed and the type of each value is
 * checked, then the object is encoded and parsed again to compare the round trip; three malformed
 * texts must each throw FormatException.
 */
using System;
using System.Collections.Generic;
using LanteTra.DataProcess;
using Xunit;

namespace Game.Tests
{
	public class JsonTests
	{
		[Fact]
		public void ParsesAndWritesBack()
		{
			const string text = "{\"name\":\"car \\\"1\\\"\",\"power\":250,\"ratio\":3.5,\"gears\":[1,2.25,true,null],\"nested\":{}}";
			var json = (Dictionary<string, object>)Json.Parse(text);
			Assert.Equal("car \"1\"", json["name"]);
			// Whole numbers are expected as long and fractions as double, because a boxed int 250
			// would not equal 250L here.
			Assert.Equal(250L, json["power"]);
			Assert.Equal(3.5, json["ratio"]);
			var gears = (List<object>)json["gears"];
			Assert.Equal(new object[] { 1L, 2.25, true, null }, gears.ToArray());
			Assert.Empty((Dictionary<string, object>)json["nested"]);

			var again = (Dictionary<string, object>)Json.Parse(Json.Encode(json));
			Assert.Equal(json["name"], again["name"]);
			Assert.Equal(gears, (List<object>)again["gears"]);
		}

		[Theory]
		[InlineData("{\"a\":1")]
		[InlineData("{\"a\" 1}")]
		[InlineData("[1,2]x")]
		public void RefusesMalformedText(string text)
		{
			Assert.Throws<FormatException>(() => Json.Parse(text));
		}
	}
}
