/*
 * Event data for a screen change: Screen names the target, and the other properties carry
 * whichever ids, flags, text, date or coordinates that screen needs. Properties a sender leaves
 * unset keep their defaults of zero, false or null.
 */
using Descubra.Data.Domain;
using System;

namespace Descubra.Droid.Model
{
    public class ChangeScreenEventArgs : EventArgs
    {
        public int Id { get; set; }

        public int InterestPointId { get; set; }

        public String Screen { get; set; }

        public int ParisheId { get; set; }

        public int EateryId { get; set; }

        public int InnId { get; set; }

        public int ActivityId { get; set; }

        public int ShopId { get; set; }

        public int ImageId { get; set; }

        public int AgendaEventId { get; set; }

        public int MapFilterId { get; set; }

        public bool Checked { get; set; }

        public long Date { get; set; }

        public string MarkerId { get; set; }
        
        public String Text { get; set; }

        public Coordinates Coordinates {get;set;}

        public int ActionBarVisibleId { get; set; }

    }
}
