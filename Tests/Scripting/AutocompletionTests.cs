using GALDALOR.Commons.Scripting.AutoCompletion;
using OBBEBEX.Sigma.Scripting.Autocompletion;
using OBBEBEX.Sigma.Scripting.JavaScript;
using Xunit;
using CompletionContext = GALDALOR.Commons.Scripting.AutoCompletion.CompletionContext;

namespace Tests.Scripting
{
    public class AutocompletionTests
    {
        private static JavaScriptExecutionContext NewContext()
        {
            var context = new JavaScriptExecutionContext();
            context.BindVariable("builder", new StringBuilder("abc"));
            context.BindVariable("bucket", new List<int>());
            return context;
        }

        [Fact]
        public void HelperOffersNamesInScopeMembersAndOverloads()
        {
            var helper = new AutocompletionHelper(NewContext(), new[] { "System", "System.Text" });

            var members = helper.GetCompletionAlternatives("builder.").Select(s => s.Id).ToList();
            Assert.Contains("Append", members);
            Assert.Contains("Length", members);

            var names = helper.GetCompletionAlternatives("bu").Select(s => s.Id).ToList();
            Assert.Contains("builder", names);
            Assert.Contains("bucket", names);

            var call = helper.GetCompletionAlternatives("builder.Insert(0,").Single();
            Assert.Equal("Insert", call.Id);
            Assert.Equal(1, call.NextArg);

            Assert.Contains(helper.GetCompletionAlternatives("StringBuilder("), s => s.Type == SymbolType.Constructor);

            Assert.Contains(helper.GetCompletionAlternatives("var b = new StringBuilder() => {"), s => s.Id == "AppendLine");
        }

        [Fact]
        public void ProviderTurnsMemberCompletionsIntoItems()
        {
            var provider = new AutoCompletionProvider();
            provider.Initialize(NewContext(), new[] { "System.Text" });

            var items = provider.GetCompletionAlternatives(new CompletionContext("", "var n = bucket.")).ToList();

            Assert.Contains(items, i => i.Text == "Count" && i.Type == CompletionItemType.Property);
            Assert.Empty(provider.GetCompletionAlternatives(new CompletionContext("", "bucket")));
        }
    }
}
