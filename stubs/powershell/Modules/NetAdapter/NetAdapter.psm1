# Stand-in for Windows' NetAdapter module: the network adapters are a device that this machine
# can't configure. Get-NetAdapter lists the adapters named in $env:NETADAPTER_NAMES (comma-separated),
# or else this machine's interfaces under /sys/class/net other than lo. Set-NetAdapterPowerManagement
# appends "<name> <setting> <value>" to $env:NETADAPTER_STATE, or else to netadapter_state.txt in
# the current folder.

function Get-NetAdapter {
    param([switch]$Physical)
    if ($env:NETADAPTER_NAMES) {
        $names = $env:NETADAPTER_NAMES -split ','
    } else {
        $names = Get-ChildItem /sys/class/net | Where-Object Name -ne 'lo' | ForEach-Object Name
    }
    foreach ($name in $names) {
        [pscustomobject]@{ Name = $name.Trim() }
    }
}

function Set-NetAdapterPowerManagement {
    param(
        [Parameter(Mandatory, ValueFromPipelineByPropertyName)][string[]]$Name,
        [string]$WakeOnMagicPacket
    )
    process {
        $state = if ($env:NETADAPTER_STATE) { $env:NETADAPTER_STATE } else { Join-Path (Get-Location) 'netadapter_state.txt' }
        foreach ($n in $Name) {
            Add-Content -Path $state -Value "$n WakeOnMagicPacket $WakeOnMagicPacket"
        }
    }
}

Export-ModuleMember -Function Get-NetAdapter, Set-NetAdapterPowerManagement
