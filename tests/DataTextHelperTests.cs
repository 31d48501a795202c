/*
 * Pins the helpers that split, unwrap, strip and rebuild bracketed, comma-separated value text,
 * including the inputs on which each throws or gives unusual output.
 */
using System;
using System.Linq;
using DRAVEVIO.Robotics.Processes.Arc;
using Xunit;

namespace TpsViewArc.Tests
{
    public class DataTextHelperTests
    {
        [Theory]
        [InlineData("1,[2,3],\"a,b\"", new[] { "1", "[2,3]", "\"a,b\"" })]
        [InlineData("[1,[2,[3]]],4", new[] { "[1,[2,[3]]]", "4" })]
        [InlineData("[1],[2]", new[] { "[1]", "[2]" })]
        [InlineData("1,,2", new[] { "1", "", "2" })]
        [InlineData("7, 8", new[] { "7", " 8" })]
        [InlineData("\"x\",5", new[] { "\"x\"", "5" })]
        public void GetValuesSplitsOnlyTopLevelCommas(string text, string[] expected)
        {
            // Only top-level commas split. Items keep their spaces and quotes, and an empty field
            // between two commas comes back as an empty item; Cast<string> is needed before the
            // arrays are compared.
            Assert.Equal(expected, DataTextHelper.GetValues(text).Cast<string>().ToArray());
        }

        [Fact]
        public void GetValuesCountsBracketsInsideQuotedStrings()
        {
            // A '[' inside a quoted string raises the nesting level and nothing lowers it again,
            // so the string and everything after it are lost.
            Assert.Empty(DataTextHelper.GetValues("\"a[1]\",2"));
        }

        [Fact]
        public void GetInternalDataTrimsAndStripsOnlyTheOuterBrackets()
        {
            // The outer whitespace is trimmed first, then only the first and last bracket are
            // removed, so the inner [2] survives.
            Assert.Equal("1,[2]", DataTextHelper.GetInternalData(" [1,[2]] "));
        }

        [Theory]
        [InlineData("[1,2")]
        [InlineData("1,2]")]
        [InlineData("[]")]
        public void GetInternalDataThrowsWithoutBothBrackets(string text)
        {
            // Assert.Throws matches the exact type, so each case must throw a plain Exception;
            // "[]" is rejected as well.
            var ex = Assert.Throws<Exception>(() => DataTextHelper.GetInternalData(text));
            Assert.Contains("missing initial or final bracket", ex.Message);
        }

        [Theory]
        [InlineData("a\"b\"c\"", "abc")]
        [InlineData("plain", "plain")]
        [InlineData(null, null)]
        public void RemoveQuotationMarksRemovesEveryQuote(string text, string expected)
        {
            // Every quote is removed, not just the outer pair, and null passes through as null.
            Assert.Equal(expected, DataTextHelper.RemoveQuotationMarks(text));
        }

        [Theory]
        [InlineData(new[] { "RAPID", "T_ROB1", "Module1", "wd1" }, "RAPID\\T_ROB1\\Module1")]
        [InlineData(new[] { "a" }, "a")]
        public void CreatePathJoinsWithBackslashAndDropsTheLastItem(string[] items, string expected)
        {
            // Four items give the first three joined by backslashes, while a single item comes
            // back as it is.
            Assert.Equal(expected, DataTextHelper.CreatePath(items));
        }

        [Fact]
        public void CreatePathThrowsOnAnEmptyArray()
        {
            // An empty array throws rather than giving an empty path.
            Assert.Throws<IndexOutOfRangeException>(() => DataTextHelper.CreatePath(new string[0]));
        }

        [Theory]
        [InlineData(new[] { "1", "[2,3]", "\"x\"" }, "[1,[2,3],\"x\"]")]
        [InlineData(new string[0], "]")]
        public void CreateValuesBracketsTheCommaSeparatedItems(string[] items, string expected)
        {
            // With no items the result is only "]".
            Assert.Equal(expected, DataTextHelper.CreateValues(items));
        }
    }
}
