/*
 * Checks the site served on loopback port 8080. The home and about pages must carry the master
 * page's links, and WebForm1 must render Table_1 as a tree, which is flattened into indented lines
 * and compared whole. The tree test also renames a Table_1 column through DataAccess to make the
 * page fail, then renames it back.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace Test.Tests
{
    /// <summary>
    /// Talks HTTP to the site that ./run.sh test starts.
    /// </summary>
    public class SiteTests
    {
        /// <summary>
        /// Each call makes a client with its own cookie container. A sign-in cookie therefore
        /// carries over between requests of one client, but never to another client.
        /// </summary>
        public static HttpClient Client()
        {
            return new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri("http://127.0.0.1:8080/") };
        }

        [Fact]
        public async Task HomeAndAboutComeThroughTheMasterPage()
        {
            HttpClient client = Client();
            // Each pair is a path relative to the base address and text that page must contain.
            foreach (string[] page in new[] { new[] { "", "Welcome to Test" }, new[] { "About.aspx", "About Test" } })
            {
                string html = await client.GetStringAsync(page[0]);
                Assert.Contains(page[1], html);
                Assert.Contains("href=\"Account/Login.aspx\">Log In</a>", html);
                Assert.Contains("href=\"Default.aspx\">Home</a>", html);
                Assert.Contains("href=\"About.aspx\">About</a>", html);
            }
        }

        [Fact]
        public async Task WebForm1ShowsTable1AsATree()
        {
            string html = await Client().GetStringAsync("WebForm1.aspx");
            // A node's id holds its path of indexes, so its depth is the count of '_' in it.
            string tree = string.Join("\n", Regex.Matches(html, "id=\"tvTest_([0-9_]+)_txt\"[^>]*>([^<]*)<").Cast<Match>()
                .Select(node => new string(' ', node.Groups[1].Value.Count(c => c == '_')) + node.Groups[2].Value));
            Assert.Equal("Menu\n Company\n  Acme\n   Rate\n    120\n   INV-1001\n    Service\n     Design\n     Hosting\n"
                + "   INV-1002\n    Service\n     Support\n  Globex\n   Rate\n    95\n   INV-2001\n    Service\n     Consulting", tree);

            // A failed load shows as an error, not as a partial tree.
            var data = new DataAccess();
            // After this rename, loading the page must fail as a whole. The finally block renames
            // the column back even when the assertion fails, so later tests and runs see the
            // original table.
            data.ExecuteSelectStatement("alter table Table_1 rename column services to service", "");
            try
            {
                Assert.Equal(HttpStatusCode.InternalServerError, (await Client().GetAsync("WebForm1.aspx")).StatusCode);
            }
            finally
            {
                data.ExecuteSelectStatement("alter table Table_1 rename column service to services", "");
            }
        }
    }
}
