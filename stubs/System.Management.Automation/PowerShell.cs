// Stand-in for Windows PowerShell's hosting API (System.Management.Automation), which Mono lacks.
// It holds only the members that Form1 calls and hands the work to pwsh found on PATH: each Invoke
// runs one pwsh process that first re-runs, with its output discarded, what this instance invoked
// before (so that what an earlier script defined is still defined, as in one runspace), then the
// current commands. Each line that pwsh writes to standard output is one result.
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Text;
namespace System.Management.Automation
{
    public sealed class PowerShell : IDisposable
    {
        private string invoked = "";
        public PSCommand Commands { get; } = new PSCommand();
        public static PowerShell Create()
        {
            return new PowerShell();
        }
        public PowerShell AddScript(string script, bool useLocalScope)
        {
            // A script that is not in a local scope is dot-sourced, so its functions stay defined.
            return AddToPipeline((useLocalScope ? "& {" : ". {") + "\n" + script + "\n}");
        }
        public PowerShell AddCommand(string cmdlet)
        {
            return AddToPipeline("& " + Quote(cmdlet));
        }
        public PowerShell AddParameter(string parameterName, object value)
        {
            Commands.Text += " -" + parameterName + ":" + Quote(Convert.ToString(value));
            return this;
        }
        public Collection<PSObject> Invoke()
        {
            string script = invoked + Commands.Text;
            ProcessStartInfo startInfo = new ProcessStartInfo("pwsh", "-NoProfile -NonInteractive -EncodedCommand "
                + Convert.ToBase64String(Encoding.Unicode.GetBytes(script)));
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            startInfo.StandardOutputEncoding = Encoding.UTF8;
            Collection<PSObject> results = new Collection<PSObject>();
            using (Process process = Process.Start(startInfo))
            {
                process.ErrorDataReceived += (sender, e) => { };
                process.BeginErrorReadLine();
                string line;
                while ((line = process.StandardOutput.ReadLine()) != null)
                {
                    results.Add(new PSObject(line));
                }
                process.WaitForExit();
            }
            invoked += "$null = " + Commands.Text + "\n";
            return results;
        }
        public void Dispose()
        {
        }
        private PowerShell AddToPipeline(string element)
        {
            Commands.Text += (Commands.Text.Length > 0 ? " | " : "") + element;
            return this;
        }
        private static string Quote(string text)
        {
            return "'" + text.Replace("'", "''") + "'";
        }
    }
    public sealed class PSCommand
    {
        internal string Text = "";
        public void Clear()
        {
            Text = "";
        }
    }
    public class PSObject
    {
        private readonly object baseObject;
        public PSObject(object obj)
        {
            baseObject = obj;
        }
        public override string ToString()
        {
            return baseObject.ToString();
        }
    }
}
