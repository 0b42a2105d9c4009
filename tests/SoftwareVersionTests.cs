using System;
using FenvaVik;
using Xunit;

namespace Tests
{
    // the rules of AppProductVersionProperties that the version comparison rests on
    public class SoftwareVersionTests
    {
        [Theory]
        [InlineData("[PRODUKT -> FOIS] - [WERSJA -> 3.1.0.0]", "3.1.0.0")]
        [InlineData("[PRODUKT -> FOIS] - [Wer sja ->  3.2]", "3.2")]    // keys upper-cased without spaces, values trimmed
        [InlineData("[WERSJA -> 3.1 -> 4]", null)]                       // a value holding " -> " is dropped
        [InlineData("[PRODUKT -> FOIS]", null)]
        [InlineData("   ", null)]
        [InlineData(null, null)]
        public void VersionNumber_is_the_WERSJA_value(string product, string version)
        {
            Assert.Equal(version, new SoftwareVersion(product).VersionNumber);
        }

        [Fact]
        public void A_repeated_key_is_refused()
        {
            Assert.Throws<ArgumentException>(() => new SoftwareVersion("[WERSJA -> 1] - [wersja -> 2]"));
        }
    }
}
