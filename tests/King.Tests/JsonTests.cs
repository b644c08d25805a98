/*
 * Checks MiniJSON parsing into string arrays that drop entries starting with "//", and indented
 * stringify output.
 */
using System.Linq;
using TallaVio.AUSTIN.ExtensionMethod.MiniJSON;
using TallaVio.AUSTIN.Network;
using Xunit;

namespace King.Tests
{
	public class JsonTests
	{
		[Fact]
		public void ParsedArraysBecomeStringArraysWithoutTheirCommentEntries()
		{
			// The element "//old" and the key "//note" both start with "//" and are dropped.
			var dict = MiniJSON.Json.Deserialize("{\"bgm\":[\"title\",\"//old\",\"home\"],\"//note\":[]}").castJsonToDictArrayValue();

			Assert.Equal(new[] { "bgm" }, dict.Keys.ToArray());
			Assert.Equal(new[] { "title", "home" }, dict["bgm"]);
		}

		[Fact]
		public void StringifyIndentsAnArrayOfObjectsWithTheGivenSpaces()
		{
			string json = "{\"units\":[{\"id\":1},{\"id\":2}],\"gold\":5}";
			string text = new string(new cJsonStringify(0, json.ToCharArray(), 0, false, 2).process());

			Assert.DoesNotContain('\t', text);
			// Objects inside the array sit two levels deep, so with 2 spaces per level they are
			// indented by 4.
			Assert.Contains("\n    {", text);
		}
	}
}
