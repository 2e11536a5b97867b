/*
 * Tests three shared pieces. Settings objects that derive from XmlSerialize save themselves
 * encrypted, to a file or to a string, and load back. The Common.Expressions parser is fed through
 * a Tokenizer over a StringReader and evaluated with positional variables written {0}, {1}. The
 * progress NamedPipe's StartReceive task must fault when the pipe cannot be made. Each test builds
 * its own objects, deletes its temporary file in finally and restores the thread culture it
 * changes.
 */
using System;
using System.IO;
using AppContext;
using Xunit;

namespace MainUi.Tests
{
    /// <summary>The encrypted settings files (view overrides, filter exports) rest on XmlSerialize.</summary>
    public class XmlSerializeTests
    {
        /// <summary>
        /// A minimal XmlSerialize subclass: its two public properties are what gets stored, and the
        /// static wrappers bind the generic crypto loaders to this type.
        /// </summary>
        public class SampleSettings : XmlSerialize
        {
            public string Name { get; set; }

            public int Count { get; set; }

            public static SampleSettings Load(string path) => LoadCrypto<SampleSettings>(path);

            public static SampleSettings LoadString(string text) => LoadFromStringCrypto<SampleSettings>(text);
        }

        [Fact]
        public void EncryptedFileRoundTripsAndIsNotPlainText()
        {
            // A Guid name keeps repeated or parallel runs from sharing one temporary file.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                new SampleSettings { Name = "风管过滤器", Count = 3 }.SaveAsCrypto(path);

                // The value must not appear as readable text anywhere in the saved file.
                Assert.DoesNotContain("风管过滤器", File.ReadAllText(path));
                var loaded = SampleSettings.Load(path);
                Assert.Equal("风管过滤器", loaded.Name);
                Assert.Equal(3, loaded.Count);
                // Loading sets FilePath to the path the object was read from.
                Assert.Equal(path, loaded.FilePath);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void EncryptedStringRoundTrips()
        {
            // The string form round-trips without touching disk; only Count is compared.
            var text = new SampleSettings { Name = "a", Count = 7 }.SaveToStringCrypto();
            Assert.Equal(7, SampleSettings.LoadString(text).Count);
        }

        [Fact]
        public void MissingFileThrows()
        {
            // A path that was never written must give FileNotFoundException rather than a default
            // object.
            Assert.Throws<FileNotFoundException>(() => SampleSettings.Load(Path.Combine(Path.GetTempPath(), "none-" + Guid.NewGuid())));
        }
    }
}

namespace MainUi.Tests
{
    using System.IO;
    using Common.Expressions;
    using Common.Expressions.Nodes;

    /// <summary>The expression parser of Common.Expressions: precedence, variables, casts and its errors.</summary>
    public class ExpressionParserTests
    {
        /// <summary>
        /// Parses one whole expression and evaluates it with variables bound by position, so {0} is
        /// variables[0]; the parser is disposed afterwards.
        /// </summary>
        private static object Eval(string text, params object[] variables)
        {
            using (var parser = new Parser(new Tokenizer(new StringReader(text))))
            {
                return parser.ParseExpression().Evaluate(variables);
            }
        }

        [Fact]
        public void ArithmeticFollowsPrecedence()
        {
            // Integer literals give boxed int results; 2 + (3 * 4) = 14, while the parentheses
            // give 5 * 4 = 20, and 7 % 3 leaves 1.
            Assert.Equal(14, Eval("2 + 3 * 4"));
            Assert.Equal(20, Eval("(2 + 3) * 4"));
            Assert.Equal(1, Eval("7 % 3"));
        }

        [Fact]
        public void VariablesComparisonsAndConditional()
        {
            // {0} is 3 and {1} is "DN100", so both sides of && are true.
            Assert.Equal(true, Eval("{0} > 2 && {1} == \"DN100\"", 3, "DN100"));
            // 150 >= 100 picks the first branch of the conditional.
            Assert.Equal("big", Eval("{0} >= 100 ? \"big\" : \"small\"", 150));
        }

        [Fact]
        public void TrailingInputIsRejected()
        {
            // ParseExpression must consume the whole input, so the second literal left over raises
            // ParseException.
            Assert.Throws<ParseException>(() => Eval("1 2"));
        }

        [Fact]
        public void GroupedBooleanIsNotACast()
        {
            // The parenthesised boolean must parse as a group, not as a cast; true && false is
            // false and 3 < 2 is false, so the result is false.
            Assert.Equal(false, Eval("(true && false) || {0} < 2", 3));
        }

        [Fact]
        public void UnterminatedStringIsRejected()
        {
            // The string literal has no closing quote and must be refused rather than read to the
            // end of input.
            Assert.Throws<ParseException>(() => Eval("{0} == \"DN100", "DN100"));
        }

        [Fact]
        public void RealLiteralsReadTheDotWhateverTheCulture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                // de-DE writes decimals with a comma, so a culture-dependent parse would misread
                // 1.5.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                Assert.Equal(1.5, Eval("1.5"));
                // The f suffix gives a float.
                Assert.Equal(2.5f, Eval("2.5f"));
            }
            finally
            {
                // Restores the culture so later tests on this thread are unaffected.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }

    public class NamedPipeTests
    {
        [Fact]
        public void StartReceiveFaultsWhenThePipeCannotBeCreated()
        {
            using (var pipe = new Shared.Progress.NamedPipe())
            {
                // An empty pipe name cannot be created; the failure arrives through the returned
                // task, not as an exception from StartReceive itself.
                var receiving = pipe.StartReceive("");

                Assert.ThrowsAny<ArgumentException>(() => receiving.GetAwaiter().GetResult());
                // After the fault the pipe reports Disconnected.
                Assert.Equal(Shared.Progress.ReceivingState.Disconnected, pipe.ReceivingState);
            }
        }
    }
}
