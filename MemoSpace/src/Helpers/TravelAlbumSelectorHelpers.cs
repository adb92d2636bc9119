/*
 * Chooses an item template by its text: the travel name from resources gets DtTemplate, and any
 * other string gets SgzTemplate.
 */
using MemoSpace.Properties;
using System.Windows;
using System.Windows.Controls;

namespace MemoSpace.Helpers
{
    public class TravelAlbumSelectorHelpers: DataTemplateSelector
    {
        public DataTemplate DtTemplate { get; set; }
        public DataTemplate SgzTemplate { get; set; }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item != null)
            {
                switch (item)
                {
                    // Ordinal, case-sensitive match. Null or non-string items fall through and
                    // return null.
                    case string travelName:
                        return travelName.Equals(Resources.TravelDtName)?DtTemplate: SgzTemplate;
                    default:
                        break;
                }
            }

            return default;
        }    
    }
}
