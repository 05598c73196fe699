/*
 * Turns a numeric formula ID into a DamageFormula. The formula is built around the supplement
 * object first, then its Performer delegate is pointed at one static method of FormulaMonster,
 * FormulaMagic, FormulaWeapon or FormulaCommand, chosen by the ID. IDs are sparse: any value not
 * listed, including every negative short, throws NotImplementedException, so callers must pass
 * known IDs such as JobAbilityMug.DAMAGE_FORMULA (67).
 */
using System;
using LootGrinder.Logic.Battles.Formulas;

namespace LootGrinder.Logic.Battles
{
    /// <summary>
    /// Wrapper class used to General a Damage Formula
    /// based on a formula ID value.
    /// </summary>
    public static class DamageFormulator
    {
        /// <summary>
        /// Generates a DamageFormula instance
        /// </summary>
        /// <param name="formulaId"></param>
        /// <param name="supplement"></param>
        /// <returns></returns>
        public static DamageFormula GenerateFormula(short formulaId, object supplement)
        {
            // The supplement is attached before the switch, whatever Performer ends up chosen; on
            // an unknown ID this object is dropped when the exception is thrown.
            DamageFormula formula = new DamageFormula(supplement);
            switch (formulaId)
            {
                // IDs 1 and 2 are monster formulas; 80 further down is the only other
                // FormulaMonster mapping.
                case 1: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaMonster.FormulaMonsterFight); break;
                case 2: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaMonster.FormulaMonsterSpecialty); break;
                // IDs 6 to 26 select FormulaMagic methods; for example, GenerateFormula(16, s)
                // returns a formula whose Performer is FormulaMagic.FormulaHeal.
                case 6:
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaMagic.FormulaMagicAttacks); break;
                case 8:
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaMagic.FormulaPierceMagicDefense); break;
                case 12: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaMagic.FormulaHPLeak); break;
                case 16: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaMagic.FormulaHeal); break;
                case 17: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaMagic.FormulaFullHeal); break;
                case 18: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaMagic.FormulaStatusEffect1); break;
                // 19 falls through into 20's case body, so both IDs get FormulaStatusEffect2.
                case 19:
                case 20:
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaMagic.FormulaStatusEffect2); break;
                case 22:
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaMagic.FormulaMutallyExlusiveStatusEffect); break;
                case 24: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaMagic.FormulaInstantDeath); break;
                case 25: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaMagic.FormulaClearStatus); break;
                case 26: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaMagic.FormulaLife); break;
                // The potion formulas, 36 to 38, also come from FormulaMagic.
                case 36: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaMagic.HPPotions); break;
                case 37: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaMagic.MPPotions); break;
                case 38: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaMagic.HPMPPotions); break;
                // IDs 48 to 60 form an unbroken block of FormulaWeapon methods.
                case 48: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaWeapon.FormulaFists); break;
                case 49: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaWeapon.FormulaSwords); break;
                case 50: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaWeapon.FormulaKnives); break;
                case 51: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaWeapon.FormulaSpears); break;
                case 52: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaWeapon.FormulaAxesStaves); break;
                case 53: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaWeapon.FormulaBowsStatus); break;
                case 54: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaWeapon.FormulaBowsElemental); break;
                case 55: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaWeapon.FormulaKatanas); break;
                case 56: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaWeapon.FormulaWhips); break;
                case 57: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaWeapon.FormulaBells); break;
                case 58: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaWeapon.FormulaLongReach); break;
                case 59: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaWeapon.FormulaRods); break;
                case 60: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaWeapon.FormulaRune); break;
                // 67 is the value JobAbilityMug declares as DAMAGE_FORMULA, and it maps to
                // FormulaCommand.FormulaSteal.
                case 67: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaCommand.FormulaSteal); break;
                case 80: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaMonster.FormulaGoblinPunch); break;
                // ID 126 takes FormulaCommand from FormulaWeapon, while 127 takes FormulaNoOp from
                // the FormulaCommand class.
                case 126: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaWeapon.FormulaCommand); break;
                case 127: 
                    formula.Performer = new DamageFormula.PerformDelegate(FormulaCommand.FormulaNoOp); break;
                // Gaps such as 3, 7 or 61 land here, and the ID is appended to the exception
                // message.
                default:
                    throw new NotImplementedException("Damage Formulator does not know how to fomulate type : " + formulaId);
            }

            // The returned formula has its Performer set; nothing here invokes it.
            return formula;
        }
    }
}
