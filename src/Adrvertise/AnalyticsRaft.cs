/*
 * Sends analytics events for a special-offer window: opening, closing and tapping purchase each
 * send one fixed event name. The button-placement test sends one shared event whose group
 * parameter records where the button was placed.
 */
using System.Collections.Generic;
using Acme.Analytics;

namespace Adrvertise
{
    public class AnalyticsRaft
    {
        private readonly AnalyticsManager _analyticsManager;

        public AnalyticsRaft(AnalyticsManager analyticsManager)
        {
            _analyticsManager = analyticsManager;
        }

        public void OpenSpecialOffer()
        {
            _analyticsManager.Event("ab.show.windows");
        }

        public void CloseSpecialOffer()
        {
            _analyticsManager.Event("ab.push.close");
        }

        public void ClickOnPurchseInSpecialOffer()
        {
            _analyticsManager.Event("ab.push.purchase");
        }

        public void PlaceButtonSpecialOffer(int place)
        {
            // Only 0 maps to "button_up"; every other value, including negatives, is reported as
            // "button_down".
            var group = place == 0 ? "button_up" : "button_down";
            _analyticsManager.Event("ab.test", new Dictionary<string, object>{{"group", group}});
        }
    }
}
