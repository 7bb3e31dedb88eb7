# Stand-in for the on-call service, which can't be reached from here. It answers
# GET /teams/{number}/oncall with that team's contacts from the roster file, a JSON object that maps
# each team number to its contacts (FirstName, Alias, Email, Mobile), the primary first; 404 for a
# team that the roster lacks.
param([string]$Prefix = 'http://localhost:8080/', [string]$Roster = "$PSScriptRoot/roster.json")
$teams = Get-Content -Raw $Roster | ConvertFrom-Json -AsHashtable
$listener = [System.Net.HttpListener]::new()
$listener.Prefixes.Add($Prefix)
$listener.Start()
"Listening on $Prefix"
while ($listener.IsListening)
{
    $context = $listener.GetContext()
    $response = $context.Response
    if ($context.Request.HttpMethod -eq 'GET' -and $context.Request.Url.AbsolutePath -match '^/teams/(\d+)/oncall$' -and $teams.ContainsKey($Matches[1]))
    {
        $body = [System.Text.Encoding]::UTF8.GetBytes((ConvertTo-Json -InputObject @($teams[$Matches[1]])))
        $response.ContentType = 'application/json'
        $response.OutputStream.Write($body, 0, $body.Length)
    }
    else
    {
        $response.StatusCode = 404
    }
    $response.Close()
}
