/*
 * Represents an enemy in battle built from a shared Monster definition. It copies the monster's
 * name and level and attaches position, attribute, status, ATB, bounding, sprite and action
 * components. The constructor sets only the ID and type, so Initialize must run before drawing,
 * AddToWorld, Write, Read or the sprite wrappers, all of which dereference those components. Write
 * and Read stream the same fields in the same order, and Read fills the existing components in
 * place rather than creating them.
 */
using System;
using LootGrinder.Logic.ClassComponents;
using LootGrinder.Logic.Monsters;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using LootGrinder.Logic.Battles.Actions.HeroActions;

namespace LootGrinder.Logic.Actors {

    public class MonsterActor : Actor {

        private Monster monster;
        private FormationPositions formationPosition;
        /// <summary>
        /// Cleared by Initialize and persisted by Write and Read, so a robbed state survives a
        /// save.
        /// </summary>
        private bool robbed;

        public MonsterActor(ushort id) : base(id, ActorType.MONSTER) {
        }

        public Monster Monster {
            get { return monster; }
        }

        public FormationPositions FormationPosition {
            get { return formationPosition; }
        }

        public bool Robbed {
            get { return robbed; }
            set { robbed = value; }
        }

        /// <summary>
        /// The formation position comes from the caller. Bounding and sprite both take their size
        /// from the monster's texture frame, so the two components share one size.
        /// </summary>
        public void Initialize(Monster monster, Vector2 p, FormationPositions formationPos) {
            this.monster = monster;
            Name = monster.Name;
            Level = monster.Level;
            formationPosition = formationPos;
            robbed = false;

            SetPosition(p);
            SetAttributeMonster(monster);
            SetStatus();
            SetATB();
            SetBounding(new Point(this.monster.TextureFrame.Width, this.monster.TextureFrame.Height));
            // The asset path is the monster's texture file under the Monsters/Textures folder.
            SetSprite("Monsters/Textures/" + this.monster.TextureFile, new Point(this.monster.TextureFrame.Width, this.monster.TextureFrame.Height));
            SetAction();
        }

        public override void Dispose() {
            base.Dispose();
        }

        public override void AddToWorld() {
            GetStatus().AddStatusStartOfBattle();
        }

        public override void RemoveFromWorld() {
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, float layerDepth) {
            // Draws at the position held by the position component by delegating to the
            // explicit-position overload.
            Draw(gameTime, spriteBatch, GetPosition().Position, layerDepth);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, float layerDepth) {
            // The tint comes from the monster definition, so every actor built from that monster
            // is drawn with the same colour.
            GetSprite().Draw(gameTime, ref spriteBatch, position, layerDepth, monster.RenderColor);
        }

        #region Save / Load

        /// <summary>
        /// The monster is saved by name and the formation by its enum name. Read resolves both
        /// back, looking the name up in Beastiary.Monsters and parsing the formation
        /// case-insensitively, so renaming either breaks saves written before the rename.
        /// </summary>
        public void Write(BinaryWriter writer) {
            writer.Write(Name);
            writer.Write(Level);
            writer.Write(monster.Name);
            writer.Write(formationPosition.ToString());
            writer.Write(robbed);

            GetPosition().Write(writer);
            GetAttributeMonster().Write(writer);
            GetStatus().Write(writer);
            GetATB().Write(writer);
            GetBounding().Write(writer);
            GetSprite().Write(writer);
            GetAction().Write(writer);
        }

        /// <summary>
        /// Component order here must match Write exactly, because the binary stream has no field
        /// markers; one mismatch misreads every later value.
        /// </summary>
        public void Read(BinaryReader reader) {
            Name = reader.ReadString();
            Level = reader.ReadByte();
            monster = Beastiary.Monsters[reader.ReadString()];
            formationPosition = (FormationPositions)Enum.Parse(typeof(FormationPositions), reader.ReadString(), true);
            robbed = reader.ReadBoolean();

            GetPosition().Read(reader);
            GetAttributeMonster().Read(reader);
            GetStatus().Read(reader);
            GetATB().Read(reader);
            GetBounding().Read(reader);
            GetSprite().Read(reader);
            GetAction().Read(reader);
        }

        #endregion

        public void PerformAction(HeroAction action) {
            
        }

        #region Sprite Wrappers

        /// <summary>
        /// These wrappers forward to the sprite component and throw a NullReferenceException if
        /// Initialize has not installed one.
        /// </summary>
        public void AdvanceAnimation() {
            GetSprite().AdvanceAnimation();
        }

        public void UnblockAnimation() {
            GetSprite().UnblockAnimation();
        }

        #endregion
    }
}
