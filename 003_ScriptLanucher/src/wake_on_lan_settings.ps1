# Turns on wake on magic packet for every physical network adapter of this machine.
Get-NetAdapter -Physical | ForEach-Object {
    $_ | Set-NetAdapterPowerManagement -WakeOnMagicPacket Enabled
    Write-Output $_.Name
}
