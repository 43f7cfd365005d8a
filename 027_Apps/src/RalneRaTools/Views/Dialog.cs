namespace RalneRa.Apps.Contract
{
}
