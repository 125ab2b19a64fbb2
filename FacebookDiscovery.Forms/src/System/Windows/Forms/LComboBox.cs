/*
 * Fills the combo box by handing itself and the item count to Language.LoadComboBox.
 */
using System.Windows.Forms;

namespace System.Windows.Forms
{
  public class LComboBox : ComboBox
    {
        public void LoadItems(int count)
        {
            FacebookDiscovery.Forms.Language.LoadComboBox(this, count);
        }
    }
}
