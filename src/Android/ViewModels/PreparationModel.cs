/*
 * Mutable holder for a preparation's ID, name, amount and unit, plus whether an adjustment is
 * waste or stock.
 */
using System;
using NordeRex.Core.Shared.DAL.Model;

namespace NordeRex.Android.ViewModels
{
    public class PreparationModel
    {
        public enum AdjustMode{Waste, Stock};
        
        public int ID {get; set;}
        public String Name {get; set;}
        public double Amount {get; set;}
        public String Unit {get; set;}
        public PreparationModel.AdjustMode Mode {get; set;}
    }
}
