using System;

using EasyStorage;

using LootGrinder.Utility;
using LootGrinder.Logic.Items;

namespace LootGrinder.Logic.Actors
{
    public struct ActorTypeIdPair
    {
        public ActorType Type;
        public ushort ID;
        public ActorTypeIdPair(ActorType type, ushort id)
        {
            this.Type = type;
            this.ID = id;
        }
    }
}
