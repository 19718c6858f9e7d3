using BaseFunctions;
using Xunit;

namespace Base.Tests
{
    public class LanguageTests
    {
        [Fact]
        public void EnglishIsTheEnglischFlag()
        {
            Assert.Equal(LanguageEnum.Englisch, LanguageEnum.English);
        }
    }
}
