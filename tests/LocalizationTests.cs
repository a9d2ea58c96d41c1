/*
 * Tests check that Localization.GetString returns texts for the current UI culture, keeps format
 * placeholders for string.Format, and falls back along the culture chain to English, or to an
 * empty string for unknown keys. Each test sets CurrentUICulture, and Dispose puts the captured
 * culture back.
 */
using System;
using System.Globalization;
using Xunit;

namespace GameSetup.Tests
{
    public class LocalizationTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so this captures the culture before that
        /// test changes it.
        /// </summary>
        private readonly CultureInfo m_Saved = CultureInfo.CurrentUICulture;

        public void Dispose()
        {
            CultureInfo.CurrentUICulture = m_Saved;
        }

        [Fact]
        public void WindowTextsAreInTheUsersLanguage()
        {
            CultureInfo.CurrentUICulture = new CultureInfo("de-DE");

            Assert.Equal("Hidden City® installieren?", string.Format(Localization.GetString(Localization.TEXT_INSTALL_GAME), "Hidden City®"));
            Assert.Equal("Herausgeber: ELNOLOR Entertainment AB\nVersion: 1.2.3.4", string.Format(Localization.GetString(Localization.GAME_VERSION_CONTROL), "1.2.3.4"));
            Assert.Equal("installieren", Localization.GetString(Localization.TEXT_INSTALL));
            Assert.Equal("Fähigkeiten:", Localization.GetString(Localization.CAPABILITIES_CONTROL));
            Assert.Equal("42% installieren ...", string.Format(Localization.GetString(Localization.TEXT_INSTALLING), 42));
        }

        /// <summary>
        /// de-AT expecting German shows a regional culture reaching its parent language; sv-SE gets
        /// English; an unknown key returns empty.
        /// </summary>
        [Theory]
        [InlineData("de-AT", Localization.TEXT_LAUNCH, "Starten")]
        [InlineData("pt-BR", Localization.TEXT_UPDATING, "Atualizando {0}%...")]
        [InlineData("pt-BR", Localization.TEXT_INTERNET_ERROR, "Parece que você está off-line agora. Conecte-se novamente à Internet e tente novamente.")]
        [InlineData("zh-CN", Localization.TEXT_LAUNCH, "开启")]
        [InlineData("zh-TW", Localization.TEXT_LAUNCH, "開啟")]
        [InlineData("sv-SE", Localization.TEXT_LAUNCH, "Launch")]
        [InlineData("fr-FR", Localization.ACTION_BUTTON_CONTROL, "{0}")]
        [InlineData("fr-FR", "NO_SUCH_KEY", "")]
        public void GetStringWalksUpTheCulturesThenFallsBackToEnglish(string _Culture, string _Key, string _Expected)
        {
            CultureInfo.CurrentUICulture = new CultureInfo(_Culture);

            Assert.Equal(_Expected, Localization.GetString(_Key));
        }
    }
}
