/*
 * Lays out a row of tabs across the control's width and tracks which one is selected. Adding or
 * removing a tab reparents it, recomputes every tab's position and width, and raises TabsChanged.
 * It also keeps a selection: the first tab added is selected, and removing the selected tab moves
 * selection to a neighbour. Tabs are positioned from this control's X and Y because each tab is
 * attached to the same parent as the host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FacebookDiscovery.Forms.Tabs;
using System.Windows.Forms;

namespace FacebookDiscovery.Forms
{
    public class TabHost : DiscoveryControl
    {
        private List<Tab> _tabs = new List<Tab>();
        private Tab _selectedTab;
        public int TabMaxWidth { get; set; }
        public int TabMinWidth { get; set; }
        public int TabSpace { get; set; }

        public TabHost()
        {
            // Default width clamp for layout; TabSpace stays 0 unless it is set.
            TabMaxWidth = 200;
            TabMinWidth = 35;
        }

        public delegate void SelectedTabChangedHandler(Tab oldTab, Tab newTab);
        public event SelectedTabChangedHandler SelectedTabChanged;
        public IEnumerable<Tab> Tabs { get { return _tabs; } }
        public int TabCount { get { return _tabs.Count; } }
        public void AddTab(Tab tab)
        {
            _addTab(tab);
        }

        public void Remove(Tab tab)
        {
            _removeTab(tab);
        }

        /// <summary>
        /// Null tabs and tabs not in the list are ignored.
        /// </summary>
        private void _removeTab(Tab tab)
        {
            if (tab == null)
                return;
            if (_tabs.Contains(tab))
            {
                Freeze();
                int index = _tabs.IndexOf(tab);
                _tabs.Remove(tab);
                tab.Parent = null;
                _updateTabSizeAndLocations();
                _onTabsChanged();
                if (SelectedTab == tab)
                {
                    if (_tabs.Count > 0)
                    {
                        // Selection moves to the tab that slid into the removed one's index, or to
                        // the new last tab when the removed tab was last. Example: with tabs A, B
                        // and C and C selected, removing C gives index 2, which equals the new
                        // count of 2, so B is selected.
                        if (index >= _tabs.Count)
                            SelectedTab = _tabs[index - 1];
                        else
                            SelectedTab = _tabs[index];
                    }
                    else
                        SelectedTab = null;
                }
                UnFreeze(true);
            }
        }

        private void _addTab(Tab tab)
        {
            if (tab == null)
                return;
            if (_tabs.Contains(tab) == false)
            {
                Freeze();
                _tabs.Add(tab);
                tab.Parent = this;
                // On add, TabsChanged fires before layout; on removal it fires after layout.
                _onTabsChanged();
                _updateTabSizeAndLocations();
                if (SelectedTab == null)
                    SelectedTab = tab;
                UnFreeze(true);
            }
        }

        public Tab SelectedTab
        {
            get { return _selectedTab; }
            set
            {
                // The old tab is set Inactive before the event and the new one Selected after it,
                // so handlers see the new tab still in its previous state. Setting Selected also
                // clears that tab's attention flag.
                if (_selectedTab == value)
                    return;
                Tab trueOldTab = _selectedTab;
                if (_selectedTab != null)
                    _selectedTab.State = Tab.TabState.Inactive;
                _selectedTab = value;
                _onSelectedTabChanged(trueOldTab, SelectedTab);
                if (_selectedTab != null)
                    _selectedTab.State = Tab.TabState.Selected;
                Invalidate();
            }
        }

        private void _onSelectedTabChanged(Tab oldTab, Tab newTab)
        {
            if (SelectedTabChanged != null)
                SelectedTabChanged(oldTab, newTab);
        }

        public override void OnSizeChanged(int oldWidth, int oldHeight)
        {
            base.OnSizeChanged(oldWidth, oldHeight);
            _updateTabSizeAndLocations();
        }

        private void _updateTabSizeAndLocations()
        {
            if (Width <= 0 || _tabs.Count <= 0)
                return;
            // Splits the width evenly after spacing, then clamps it. With TabSpace 0: Width 300
            // and 4 tabs give 75 each; Width 100 and 4 tabs give 25, below the 35 minimum, so tabs
            // are 35 wide and only 100 / 35 = 2 are visible while the rest are hidden. Width 1000
            // and 2 tabs give 500, which is clamped to 200.
            int tabWidth = (Width - _tabs.Count * TabSpace) / _tabs.Count;
            int visibleTabs = _tabs.Count;
            if (tabWidth < TabMinWidth)
            {
                visibleTabs = ((Width - _tabs.Count * TabSpace) / TabMinWidth);
                tabWidth = TabMinWidth;
            }
            else if (tabWidth > TabMaxWidth)
                tabWidth = TabMaxWidth;

            int currentX = X;
            for (int i = 0; i < _tabs.Count; i++)
            {
                Tab tab = _tabs[i];
                tab.Visible = i < visibleTabs;
                tab.X = currentX;
                tab.Y = Y;
                tab.Width = tabWidth;
                tab.Height = Height;
                currentX += tabWidth + TabSpace;
            }
        }

        /// <summary>
        /// Sums the widths of all tabs, hidden ones included, without the TabSpace gaps.
        /// </summary>
        public int TotalTabWidth
        {
            get
            {
                int w = 0;
                foreach (Tab tab in _tabs)
                    w += tab.Width;
                return w;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
        }

        public event EventHandler TabsChanged;

        private void _onTabsChanged()
        {
            if (TabsChanged != null)
                TabsChanged(this, new EventArgs());
        }
    }
}
