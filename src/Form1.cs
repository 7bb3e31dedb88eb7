/*
 * Fills a read-only grid with on-call contacts for a fixed list of teams when the form loads. For
 * each team, Form1_Load calls GetOnCall, which runs a PowerShell script from the executable's
 * folder and then that script's OnCall command with the team number, returning the first result as
 * text. LoadContacts splits that text into a primary part and an optional backup part, and
 * LoadData turns each part into one row of the shared table dt. The columns must exist before any
 * row is added, and the table is bound to the grid only after every team is loaded.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Management.Automation;
namespace OnCallICM
{
    public partial class Form1 : Form
    {
        class contact
        {
            public string FirstName { get; set; }
            public string Alias { get; set; }
            public string Email { get; set; }
            public string Mobile { get; set; }
        }
        /// <summary>
        /// Shared by every load call; LoadData writes cells by position, so its indexes depend on
        /// the column order set in Form1_Load.
        /// </summary>
        System.Data.DataTable dt = new System.Data.DataTable("OnCall");
        public Form1()
        {
            InitializeComponent();
        }
        public string GetOnCall(string strTeamNumber)
        {
            try
            {
                string scriptText = "";
                // The script is resolved against the executable's folder, whatever the working
                // directory.
                scriptText = System.IO.File.ReadAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "getemail.ps1"));
                using (PowerShell powershell = PowerShell.Create())
                {
                    // With useLocalScope false the script runs in the global scope, so any OnCall
                    // command it defines stays available to the later command in the same
                    // runspace.
                    powershell.AddScript(scriptText, false);
                    // This first run only executes the script body; its output is not used.
                    powershell.Invoke();
                    // Clearing the pipeline keeps the script from running a second time with the
                    // OnCall call.
                    powershell.Commands.Clear();
                    powershell.AddCommand("OnCall").AddParameter("TeamNumber", strTeamNumber);
                    var results = powershell.Invoke();
                    // Only the first returned object is used; any further output objects are
                    // dropped.
                    if (results != null && results.Count > 0 && results[0] != null)
                    {
                        return results[0].ToString();
                    }
                }
            }
            catch (Exception) { }
            // Reached on any exception or empty output; LoadContacts then adds nothing, because
            // splitting "" yields a single empty part.
            return "";
        }
        private void Form1_Load(object sender, EventArgs e)
        {
            // These six columns match positions 0 to 5 in LoadData.
            dt.Columns.Add("TeamName");
            dt.Columns.Add("ContactType");
            dt.Columns.Add("Name");
            dt.Columns.Add("Alias");
            dt.Columns.Add("Email");
            dt.Columns.Add("Mobile");

            string strContactDetails = string.Empty;

            //Crash Analytics
            strContactDetails = GetOnCall("34777");
            LoadContacts(strContactDetails, "CrashAnalytics");

            //Distribution
            strContactDetails = GetOnCall("34782");
            LoadContacts(strContactDetails, "Distribution");

            //Analytics
            strContactDetails = GetOnCall("34716");
            LoadContacts(strContactDetails, "Analytics");

            //CISME Russia
            strContactDetails = GetOnCall("39852");
            LoadContacts(strContactDetails, "CISMERussia");

            //CISME US West
            strContactDetails = GetOnCall("39851");
            LoadContacts(strContactDetails, "CISMEUSW");

            //CISME
            strContactDetails = GetOnCall("39503");
            LoadContacts(strContactDetails, "CISME");

            //Auto-Provisioning
            strContactDetails = GetOnCall("40799");
            LoadContacts(strContactDetails, "Auto-Provisioning");

            //Dashboard
            strContactDetails = GetOnCall("34778");
            LoadContacts(strContactDetails, "Dashboard");

            //Triage
            strContactDetails = GetOnCall("34697");
            LoadContacts(strContactDetails, "Triage");

            //SDK
            strContactDetails = GetOnCall("40431");
            LoadContacts(strContactDetails, "SDK");

            //TestCloud
            strContactDetails = GetOnCall("34776");
            LoadContacts(strContactDetails, "TestCloud");

            //AppCenterBilling
            strContactDetails = GetOnCall("42354");
            LoadContacts(strContactDetails, "AppCenterBilling");

            //CoreUX
            strContactDetails = GetOnCall("36828");
            LoadContacts(strContactDetails, "CoreUX");

            //AppCenterUIDeployment
            strContactDetails = GetOnCall("43794");
            LoadContacts(strContactDetails, "AppCenterUIDeployment");

            //IncidentManager
            strContactDetails = GetOnCall("34699");
            LoadContacts(strContactDetails, "IncidentManager");

            //CI 
            strContactDetails = GetOnCall("34775");
            LoadContacts(strContactDetails, "CI");

            //Azure Notification Hub Serviceing 
            strContactDetails = GetOnCall("11690");
            LoadContacts(strContactDetails, "Azure Notification Hub Serviceing ");

            //Azure Notification Hub Triage
            strContactDetails = GetOnCall("11377");
            LoadContacts(strContactDetails, "Azure Notification Hub Triage");
            // Binding happens once, after all teams have been appended.
            dataGridView1.DataSource = dt;
        }

        /// <summary>
        /// Splits on 'Z' into at most two used parts, e.g. "a*b*c*dZe*f*g*h" gives a Primary row
        /// from "a*b*c*d" and a Backup row from "e*f*g*h"; any part after the second is ignored.
        /// </summary>
        public void LoadContacts(string strContactData, string strTeamName)
        {
            string[] strarrData = strContactData.Split(new char[] { 'Z' });
            if (!string.IsNullOrEmpty(strarrData[0]))
            {
                LoadData(strTeamName, "Primary", strarrData[0]);
            }

            // The count check covers text with no 'Z', where only a primary part exists.
            if (strarrData.Count() > 1 && !string.IsNullOrEmpty(strarrData[1]))
            {
                LoadData(strTeamName, "Backup", strarrData[1]);
            }
        }
        
        /// <summary>
        /// Fields are split on '*' and taken by position, e.g. "n*a*e*m" gives Name n, Alias a,
        /// Email e, Mobile m; fields beyond the fourth are ignored.
        /// </summary>
        public void LoadData(string Teamname, string ContactType, string strDetails)
        {
            string[] strarrContact = strDetails.Split(new char[] { '*' });
            DataRow drContact = dt.NewRow();
            drContact[0] = Teamname;
            drContact[1] = ContactType;
            drContact[2] = strarrContact[0];
            drContact[3] = strarrContact[1];
            drContact[4] = strarrContact[2];
            drContact[5] = strarrContact[3];
            dt.Rows.Add(drContact);
        }
    }
}
