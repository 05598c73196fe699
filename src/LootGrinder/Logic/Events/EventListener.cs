/*
 * A handler that takes a single Event and returns nothing.
 */
namespace LootGrinder.Logic.Events
{
    public delegate void EventListener(Event evt);
}
