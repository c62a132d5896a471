using Xunit;

namespace Symenex.Tests
{
    /// <summary>
    /// One test a job (PLAN.md J1-J24), run as the start runs it.
    /// </summary>
    public class JobTests : DocTest
    {
        [Fact]
        public void J01_TermsDefined()
        {
            var check = new Check(Docx("\"**Seller**\" means ABC Limited.", "The Seller sells."), "TermsDefined");
            Assert.Equal(new[] { "Seller", "Seller/\"Seller\" means ABC Limited.", "Seller/Seller" }, check.Tree);
        }
    }
}
