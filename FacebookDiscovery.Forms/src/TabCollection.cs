/*
 * Keeps the ordered list of DiscoveryTab objects for one DiscoveryTabControl and keeps each tab's
 * TabIndex equal to its position. Adding a tab attaches it to the parent control, routes its Click
 * to the parent's Tab_Click and selects it when nothing is selected. Removing a tab detaches the
 * Click handler, clears the selection if it pointed at that tab and renumbers the rest. Each
 * change ends by invalidating the parent so it repaints.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace FacebookDiscovery.Forms
{
    public class TabCollection : ICollection
    {
        private readonly DiscoveryTabControl _parent;
        private readonly List<DiscoveryTab> _tabs = new List<DiscoveryTab>();

        public TabCollection(DiscoveryTabControl parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Anything that is not a DiscoveryTab is ignored and 0 is returned. Adding a tab that is
        /// already present returns its index without subscribing Click a second time.
        /// </summary>
        public int Add(object value)
        {
            if (!(value is DiscoveryTab))
            {
                return 0;
            }

            DiscoveryTab tab = (DiscoveryTab)value;

            if (_tabs.Contains(tab))
            {
                return tab.TabIndex;
            }

            // The next index is the count before insertion, so a third tab gets 2, matching its
            // position.
            tab.TabIndex = GetNextTabIndex();
            tab.TabParent = _parent;
            tab.Click += new DiscoveryTab.ClickHandler(_parent.Tab_Click);
            _tabs.Add(tab);

            if (_tabs.Count == 1 || _parent.SelectedTab == null)
            {
                _parent.SelectedTab = tab;
            }
            _parent.Invalidate();
            return tab.TabIndex;
        }

        private int GetNextTabIndex()
        {
            return _tabs.Count;
        }

        private void UpdateTabIndexes()
        {
            int index = 0;
            foreach (DiscoveryTab tab in _tabs)
            {
                tab.TabIndex = index;
                index++;
            }
        }

        public void Clear()
        {
            // Tabs keep their TabParent after clearing; their Click subscription and the
            // selection are cleared.
            foreach (DiscoveryTab tab in _tabs)
            {
                tab.Click -= new DiscoveryTab.ClickHandler(_parent.Tab_Click);
            }
            _tabs.Clear();
            _parent.SelectedTab = null;
            _parent.Invalidate();
        }

        public bool Contains(object value)
        {
            if (!(value is DiscoveryTab))
            {
                return false;
            }

            return _tabs.Contains((DiscoveryTab)value);
        }

        /// <summary>
        /// Tabs after the removed one move down: removing index 1 from tabs 0, 1 and 2 renumbers
        /// the remaining two to 0 and 1. A tab that was not in the list is still unsubscribed, and
        /// the parent is still repainted.
        /// </summary>
        public void Remove(object value)
        {
            if (!(value is DiscoveryTab))
            {
                return;
            }

            DiscoveryTab tab = (DiscoveryTab)value;
            _tabs.Remove(tab);
            tab.Click -= new DiscoveryTab.ClickHandler(_parent.Tab_Click);
            // A removed selected tab leaves nothing selected, so the next tab added is selected.
            if (_parent.SelectedTab == tab)
            {
                _parent.SelectedTab = null;
            }
            this.UpdateTabIndexes();
            _parent.Invalidate();
        }

        /// <summary>
        /// An out-of-range index throws ArgumentOutOfRangeException from the list indexer before
        /// any change is made.
        /// </summary>
        public void RemoveAt(int index)
        {
            if (_tabs[index] == null)
            {
                throw new NullReferenceException();
            }

            DiscoveryTab tab = _tabs[index];
            _tabs.RemoveAt(index);
            tab.Click -= new DiscoveryTab.ClickHandler(_parent.Tab_Click);
            if (_parent.SelectedTab == tab)
            {
                _parent.SelectedTab = null;
            }
            this.UpdateTabIndexes();
            _parent.Invalidate();
        }

        public DiscoveryTab this[int index]
        {
            get { return _tabs[index]; }
        }

        public void CopyTo(Array array, int index)
        {
            ((ICollection)_tabs).CopyTo(array, index);
        }

        public int Count
        {
            get { return _tabs.Count; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { return ((ICollection)_tabs).SyncRoot; }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return _tabs.GetEnumerator();
        }
    }
}
