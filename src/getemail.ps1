# Defines OnCall, which asks the on-call service at $env:ICM_URL for a team's current on-call
# contacts and writes one string: the primary's record, then 'Z', then the backup's, each record
# FirstName*Alias*Email*Mobile. A failed lookup writes nothing.
function OnCall
{
    param([string]$TeamNumber)
    try
    {
        $contacts = Invoke-RestMethod -Uri "$env:ICM_URL/teams/$TeamNumber/oncall"
        ($contacts | ForEach-Object { $_.FirstName, $_.Alias, $_.Email, $_.Mobile -join '*' }) -join 'Z'
    }
    catch
    {
    }
}
