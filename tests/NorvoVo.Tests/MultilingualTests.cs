/*
 * Checks that the exit label follows the current UI culture. It switches the test thread between
 * Japanese and English and restores the original culture afterwards, so other tests are
 * unaffected.
 */
using System.Globalization;
using System.Threading;
using NorvoVo.Utils;
using Xunit;

namespace NorvoVo.Tests
{
    public class MultilingualTests
    {
        [Fact]
        public void ExitIsInTheUserInterfaceLanguage()
        {
            CultureInfo original = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // Search reads CultureInfo.CurrentUICulture, which is this thread's setting, so
                // the change applies to the next call.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("ja-JP");
                Assert.Equal("終了", Multilingual.Search(Multilingual.Key.Exit));
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                Assert.Equal("Exit", Multilingual.Search(Multilingual.Key.Exit));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = original;
            }
        }
    }
}
