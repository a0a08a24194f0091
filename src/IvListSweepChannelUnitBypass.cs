/*
 * Temporarily gives each channel whose unit script is unset a placeholder script, has the
 * definition assign channels, and records how the original units map to the units assigned. The
 * constructor saves the originals, assigns, and builds that translation; if assignment throws, it
 * restores the units and rethrows. Dispose writes the saved units back and assigns channels again.
 */
using System;

using ResourceDescriptor = Agilent.B1500.Instrumentation.Models.Generic.Primitives.ServiceInterface.ResourceDescriptor;
using ITranslation = Agilent.B1500.Transport.ITranslation;
using Translation = Agilent.B1500.Transport.Translation;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    public class IvListSweepChannelUnitBypass : IDisposable
    {
        private readonly IvListSweepChannelDefinition definition;
        /// <summary>
        /// Indexed like the definition's channels; a null entry marks a channel whose unit script
        /// was already set and is left untouched.
        /// </summary>
        private readonly ResourceDescriptor[] originalUnits;
        private readonly Translation translation;

        public IvListSweepChannelUnitBypass(IvListSweepChannelDefinition definition)
        {
            Throw.ForNull(definition);

            this.definition = definition;

            originalUnits = ReplaceUnitsWithPlaceholders(this.definition);

            try
            {
                this.definition.AssignChannels();
            }
            catch
            {
                // Undo the placeholders before rethrowing so a failed assignment does not leave
                // the definition altered.
                Restore(this.definition, originalUnits);
                throw;
            }

            // Built after assignment so each entry pairs a saved unit with the unit that channel
            // now holds.
            translation = Map(originalUnits, this.definition);
        }

        public ITranslation Translation
        {
            get { return translation; }
        }

        public void Dispose()
        {
            Restore(definition, originalUnits);
            definition.AssignChannels();
        }

        private static ResourceDescriptor[] ReplaceUnitsWithPlaceholders(IvListSweepChannelDefinition definition)
        {
            var unitList = new ResourceDescriptor[definition.Count];

            for (int i = 0; i < definition.Count; i++)
            {
                var channel = definition[i];

                if (channel.UnitScript == null)
                {
                    unitList[i] = channel.Unit;
                    // The placeholder is the channel count followed by the unit's text; with three
                    // channels and a unit whose text is U it becomes "3U".
                    channel.UnitScript = String.Concat(unitList.Length, unitList[i]);
                }
            }

            return unitList;
        }

        private static void Restore(IvListSweepChannelDefinition definition, ResourceDescriptor[] units)
        {
            // Both bounds are checked so a definition and saved array of different lengths cannot
            // index out of range.
            for (int i = 0; i < definition.Count && i < units.Length; i++)
            {
                if (units[i] != null)
                {
                    definition[i].UnitScript = units[i].ToString();
                }
            }
        }

        private static Translation Map(ResourceDescriptor[] units, IvListSweepChannelDefinition definition)
        {
            var translation = new Translation();
            
            for (int i = 0; i < definition.Count && i < units.Length; i++)
            {
                var unit = units[i];
                // When several channels shared one original unit, the first channel's assignment
                // wins and later ones are skipped.
                if (unit != null && !translation.ContainsEntry(unit.ToString()))
                {
                    translation.Enter(unit.ToString(), definition[i].Unit.ToString());
                }
            }

            return translation;
        }
    }
}
