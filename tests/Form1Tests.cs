/*
 * Tests Form1 by showing it and reading back its DataGridView headers and cell texts. Before the
 * form loads, the ICM_URL environment variable is either cleared, where six columns and no rows
 * are expected, or pointed at a local server.ps1 that pwsh runs over a temporary JSON roster. Both
 * tests change process-wide state: the current directory and ICM_URL.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;
namespace OnCallICM.Tests
{
    public class Form1Tests
    {
        // Shows the form from an empty working directory, not the program's folder, which runs its
        // Load, and returns the grid's cells row by row.
        static string[][] LoadGrid(out string[] columns)
        {
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            using (Form1 form = new Form1())
            {
                form.Show();
                DataGridView grid = form.Controls.OfType<DataGridView>().Single();
                columns = grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText).ToArray();
                return grid.Rows.Cast<DataGridViewRow>()
                    .Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => c.Value.ToString()).ToArray()).ToArray();
            }
        }

        [Fact]
        public void LoadWithoutOnCallServiceShowsColumnsAndNoRows()
        {
            // Cleared here because the other test sets it and never resets it, and test order is
            // not fixed.
            Environment.SetEnvironmentVariable("ICM_URL", null);
            string[] columns;
            Assert.Empty(LoadGrid(out columns));
            Assert.Equal(new[] { "TeamName", "ContactType", "Name", "Alias", "Email", "Mobile" }, columns);
        }

        [Fact]
        public void LoadListsRosteredTeamsFromOnCallService()
        {
            string roster = Path.GetTempFileName();
            File.WriteAllText(roster, "{ \"34782\": ["
                + "{ \"FirstName\": \"Ann\", \"Alias\": \"annb\", \"Email\": \"annb@example.com\", \"Mobile\": \"555 0101\" },"
                + "{ \"FirstName\": \"Raj\", \"Alias\": \"rajk\", \"Email\": \"rajk@example.com\", \"Mobile\": \"555 0102\" }],"
                + "\"34699\": [{ \"FirstName\": \"Mei\", \"Alias\": \"meil\", \"Email\": \"meil@example.com\", \"Mobile\": \"555 0103\" }] }");
            // Binding port 0 lets the system pick a free loopback port, which is then released so
            // server.ps1 can bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            ProcessStartInfo startInfo = new ProcessStartInfo("pwsh", "-NoProfile -File server.ps1 -Prefix http://localhost:" + port + "/ -Roster \"" + roster + "\"");
            // server.ps1 is resolved from the test output folder, since LoadGrid moves the current
            // directory to a temp folder.
            startInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            using (Process server = Process.Start(startInfo))
            {
                try
                {
                    // Blocks until the server prints its first line, so the form does not query it
                    // before it listens.
                    Assert.StartsWith("Listening", server.StandardOutput.ReadLine());
                    Environment.SetEnvironmentVariable("ICM_URL", "http://localhost:" + port);
                    string[] columns;
                    // The test expects key 34782 shown as Distribution and 34699 as
                    // IncidentManager; within a team the first contact is Primary and the next
                    // Backup.
                    Assert.Equal(new[]
                    {
                        new[] { "Distribution", "Primary", "Ann", "annb", "annb@example.com", "555 0101" },
                        new[] { "Distribution", "Backup", "Raj", "rajk", "rajk@example.com", "555 0102" },
                        new[] { "IncidentManager", "Primary", "Mei", "meil", "meil@example.com", "555 0103" },
                    }, LoadGrid(out columns));
                }
                finally
                {
                    // Runs even when an assertion fails, so no pwsh server is left holding the
                    // port.
                    server.Kill();
                }
            }
        }
    }
}
