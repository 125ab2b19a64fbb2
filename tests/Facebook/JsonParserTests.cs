/*
 * Checks how JsonParser reads the response shapes the client gets: an optional "for (;;);" prefix
 * before the object, nested objects and arrays, string escapes, numbers, the error fields, and
 * input it cannot read. A top-level object lands in Items and a top-level array in ArrayItems. The
 * static getters read typed values out of those collections. Unreadable input is parsed on a
 * thread of its own by ParseAnsweringMessageBoxes, which closes each message box that opens so
 * that the test does not hang.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FacebookDiscovery.Json;
using Xunit;

namespace FacebookDiscovery.Tests.Facebook
{
    public class JsonParserTests
    {
        [Fact]
        public void StripsThePrefixAndReadsNestedObjectsAndArrays()
        {
            // "to" holds the string "34", yet GetLong reads it as 34, and JSON null is kept as a
            // null entry.
            JsonParser p = new JsonParser("for (;;);{\"t\":\"msg\",\"ms\":[{\"from\":12,\"to\":\"34\",\"ok\":true},{\"x\":null}],\"o\":{\"n\":-5}}");

            Assert.Equal("msg", JsonParser.GetString(p.Items, "t"));
            List<object> ms = JsonParser.GetArray(p.Items, "ms");
            Assert.Equal(2, ms.Count);
            Dictionary<string, object> first = JsonParser.GetObject(ms[0]);
            Assert.Equal(12L, JsonParser.GetLong(first, "from"));
            Assert.Equal(34L, JsonParser.GetLong(first, "to"));
            Assert.True(JsonParser.GetBool(first, "ok"));
            Assert.Null(JsonParser.GetObject(ms[1])["x"]);
            Assert.Equal(-5L, JsonParser.GetLong(JsonParser.GetJsonObject(p.Items, "o"), "n"));
            Assert.False(p.HasErrors);
        }

        [Fact]
        public void TopLevelArrayFillsArrayItems()
        {
            JsonParser p = new JsonParser("[\"1\", \"22\", 3]");

            Assert.Equal(3, p.ArrayItems.Count);
            Assert.Equal(22L, JsonParser.GetArrayLong(p.ArrayItems, 1));
            // Index 5 lies past the three items, and GetArrayLong answers 0 instead of throwing.
            Assert.Equal(0L, JsonParser.GetArrayLong(p.ArrayItems, 5));
        }

        [Fact]
        public void DecodesStringEscapes()
        {
            JsonParser p = new JsonParser("{\"s\":\"a\\\"b\\\\c\\/d\\u00e9\\te\\nf\"}");

            // \n decodes to "\r\n", not to a lone line feed; each other escape gives its single
            // character.
            Assert.Equal("a\"b\\c/d\u00e9\te\r\nf", JsonParser.GetString(p.Items, "s"));
            Assert.Equal("x\u0041\"", JsonParser.DecodeJSONString("x\\u0041\\\""));
        }

        [Fact]
        public void GetLongReadsWholeNumbersOnly()
        {
            JsonParser p = new JsonParser("{\"a\":1234567890123,\"b\":1.5}");

            Assert.Equal(1234567890123L, JsonParser.GetLong(p.Items, "a"));
            // 1.5 is not whole, so GetLong answers 0; TryGetLong tells a missing key apart by
            // returning false.
            Assert.Equal(0L, JsonParser.GetLong(p.Items, "b"));
            long value;
            Assert.False(JsonParser.TryGetLong(p.Items, "missing", out value));
        }

        [Fact]
        public void FractionsExponentsAndLargeNumbersKeepTheirValue()
        {
            JsonParser p = new JsonParser("{\"a\":1.5,\"b\":-2.5e3,\"c\":12345678901234567890,\"d\":42}");

            // Fractions and exponents come back as double, a whole number too large for long also
            // as double, and a whole number that fits as long.
            Assert.Equal(1.5, p.Items["a"]);
            Assert.Equal(-2500.0, p.Items["b"]);
            Assert.Equal(12345678901234567890.0, p.Items["c"]);
            Assert.Equal(42L, p.Items["d"]);
        }

        [Fact]
        public void ArrayWithAnUnreadableElementEndsWithTheElementsBeforeIt()
        {
            // The bad element ends the array: "x" leaves only the 1 before it and drops the 2
            // after it; a stray ':' inside an object's array behaves the same way.
            Assert.Equal(new object[] { 1L }, ParseAnsweringMessageBoxes("[1, x, 2]").ArrayItems);
            Assert.Equal(new object[] { 1L }, JsonParser.GetArray(ParseAnsweringMessageBoxes("{\"a\":[1, :]}").Items, "a"));
        }

        /// <summary>
        /// Parses on a thread of its own whose message boxes are closed as they come, failing if the parse does not end.
        /// </summary>
        static JsonParser ParseAnsweringMessageBoxes(string code)
        {
            JsonParser parsed = null;
            Thread thread = new Thread(() =>
            {
                // A Windows Forms timer ticks only while the thread pumps messages, which a modal
                // message box does, so the timer can close each box the parse opens.
                using (System.Windows.Forms.Timer answerer = new System.Windows.Forms.Timer { Interval = 50 })
                {
                    answerer.Tick += delegate
                    {
                        // Matches forms by type name and copies them with ToArray, because closing
                        // a form changes Application.OpenForms during the loop.
                        foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                        {
                            box.Close();
                        }
                    };
                    answerer.Start();
                    parsed = new JsonParser(code);
                }
            });
            thread.IsBackground = true;
            // STA, because Windows Forms windows need it.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // After 10 seconds the parse counts as stuck and the test fails.
            if (!thread.Join(10000))
            {
                thread.Abort();
                Assert.Fail("the parse of " + code + " did not end");
            }
            return parsed;
        }

        [Fact]
        public void HasErrorsReadsTheErrorFields()
        {
            JsonParser p = new JsonParser("for (;;);{\"error\":1357001,\"errorSummary\":\"Not Logged In\",\"errorDescription\":\"You must log in\"}");

            Assert.True(p.HasErrors);
            // ErrorMessage joins the code, the description and the summary.
            Assert.Equal(1357001L, p.ErrorCode);
            Assert.Contains("1357001", p.ErrorMessage);
            Assert.Contains("You must log in", p.ErrorMessage);
            Assert.Contains("Not Logged In", p.ErrorMessage);
        }

        [Fact]
        public void ErrorWithoutDescriptionStillCountsAsError()
        {
            JsonParser p = new JsonParser("{\"error\":1356007}");

            Assert.True(p.HasErrors);
            // An error code alone still gives a non-empty message.
            Assert.False(string.IsNullOrEmpty(p.ErrorMessage));
        }

        [Fact]
        public void PrefixWithoutObjectLeavesNoItems()
        {
            JsonParser p = new JsonParser("for (;;);");

            // After the prefix nothing is left to parse, so Items stays null rather than empty.
            Assert.Null(p.Items);
        }
    }
}
