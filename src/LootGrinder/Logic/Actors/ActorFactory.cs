using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;

using EasyStorage;

using LootGrinder.Utility;
using LootGrinder.Logic.Items;
using LootGrinder.Logic.Monsters;

namespace LootGrinder.Logic.Actors
{
    /// <summary>
    /// Type and id of one actor, as stored in a save record.
    /// </summary>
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

    /// <summary>
    /// This is a singleton object that creates the actors, hands out their unique ids and keeps them
    /// findable by id until they are disposed.
    /// <para>
    /// Access in the project should be done via the Instance property:
    /// ActorFactory.Instance.XXXX (Method call)
    /// </para>
    /// </summary>
    public sealed class ActorFactory
    {
        private Dictionary<ushort, Actor> actors = new Dictionary<ushort, Actor>();
        /// <summary>
        /// Ids come from a ushort counter. Past 65535 it wraps to 0, and Dictionary.Add throws if
        /// that id is still in use.
        /// </summary>
        private ushort nextID;
        /// <summary>
        /// Which entry of Player.Instance.Heroes the next Read call assigns to.
        /// </summary>
        private int readIndex;

        public static ActorFactory Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Empties the lookup without disposing the actors in it, and restarts ids at 0.
        /// </summary>
        public void Initialize()
        {
            actors.Clear();
            nextID = 0;
        }

        public HeroActor CreateHero(Vector2 position, int index, string name)
        {
            // The hero is registered under its id before Initialize runs.
            HeroActor hero = new HeroActor(nextID++);
            actors.Add(hero.ActorID, hero);
            hero.Initialize(position, index, name);
            return hero;
        }

        public MonsterActor CreateMonster(Monster monster, Vector2 position, FormationPositions formationPosition)
        {
            MonsterActor actor = new MonsterActor(nextID++);
            actors.Add(actor.ActorID, actor);
            actor.Initialize(monster, position, formationPosition);
            return actor;
        }

        /// <summary>
        /// Returns the live actor with this id, or null.
        /// </summary>
        public Actor GetActor(ushort id)
        {
            Actor actor;
            actors.TryGetValue(id, out actor);
            return actor;
        }

        public void DisposeActor(Actor actor)
        {
            actor.Dispose();
            // Removes the entry only while the id still maps to this actor. Another actor that has
            // since taken the id stays registered.
            if (GetActor(actor.ActorID) == actor)
                actors.Remove(actor.ActorID);
        }

        /// <summary>
        /// Writes the type and id of each of the player's heroes, one record each.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            // Writes one record per hero, in Heroes order. Read assigns the records back to heroes
            // in that same order.
            foreach (HeroActor hero in Player.Instance.Heroes)
            {
                ActorTypeIdPair pair = new ActorTypeIdPair(hero.ActorType, hero.ActorID);
                writer.Write(pair.Type.ToString());
                writer.Write(pair.ID);
            }
        }

        /// <summary>
        /// Reads one record and gives its id to the player's hero in the same place.
        /// </summary>
        public void Read(BinaryReader reader)
        {
            // A stream at position 0 starts a new load, so assignment starts again from the first
            // hero. Each call uses up one record and one hero.
            if (reader.BaseStream.Position == 0)
                readIndex = 0;

            ActorTypeIdPair pair = new ActorTypeIdPair(
                (ActorType)Enum.Parse(typeof(ActorType), reader.ReadString(), true), reader.ReadUInt16());
            Actor actor = Player.Instance.Heroes[readIndex++];

            // Drops the old key before re-keying. The indexer then replaces any other actor that
            // held the loaded id.
            if (GetActor(actor.ActorID) == actor)
                actors.Remove(actor.ActorID);
            actor.SetActorID(pair.ID);
            actors[pair.ID] = actor;
            // Keeps new ids above every loaded one, e.g. loaded id 7 with nextID 3 gives 8. For id
            // 65535 the cast wraps to 0 and nextID does not change.
            nextID = Math.Max(nextID, (ushort)(pair.ID + 1));
        }

        #region Instance
        private static readonly ActorFactory instance = new ActorFactory();
        #endregion
    }
}
