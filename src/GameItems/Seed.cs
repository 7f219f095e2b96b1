/*
 * A seed block event that adds no members to BlockEvents.
 */
namespace Braroria.GameItems
{
    public class Seed : BlockEvents
    {
    }
}
