/*
 * Wraps a damage routine supplied later through Performer and binds it to a supplement object
 * fixed at construction; Perform passes attacker, target and that supplement along, and throws if
 * Performer was never assigned.
 */
using System;
using LootGrinder.Logic.Actors;

namespace LootGrinder.Logic.Battles.Formulas
{
    public class DamageFormula
    {
        public delegate void PerformDelegate(Actor attacker, Actor target, object supplement);
        public PerformDelegate Performer { get; set; }

        private object supplement;

        public DamageFormula(object supplement)
        {
            this.supplement = supplement;
        }

        public void Perform(Actor attacker, Actor target)
        {
            if (Performer == null)
                throw new Exception("Performer was not set in Damage Formula!");

            Performer.Invoke(attacker, target, supplement);
        }
    }
}
