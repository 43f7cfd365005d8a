/*
 * Tags each piece of a text diff as deleted, inserted or unchanged.
 */
namespace RalneRa.ProjectSystem.Tools
{
    public enum Operation {DELETE, INSERT, EQUAL}
}
