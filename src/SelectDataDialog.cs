using System;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Taf.Base;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using System.Drawing;
using DRAVEVIO.Robotics.Dcl;

using DRAVEVIO.Robotics.Controllers.RapidDomain;

using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using ListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;
using ColumnHeader = DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader;
using MainMenu = DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu;

namespace DRAVEVIO.Robotics.Processes.Arc
{
    #region Support Classes

    /// <summary>
    /// The member names are lowered and shown as the description text, so renaming them changes
    /// what the user sees.
    /// </summary>
    internal enum TuneDataType { Welddata, Weavedata }

    /// <summary> Dialog shown when we select data from RAPID program </summary> 
    internal class SelectDataDialog : ArcCtrlMasterDlg_Input1
    {
        #region Private Members
        private TpsResourceManager _tpsRm = new TpsResourceManager("DRAVEVIO.Robotics.Processes.Arc.Resources.strings", TafAssembly.Load("FlexPendantArcTexts.dll"));
        private ListView _listViewData;                 // The list view showing the contents of the data dictionary we want to select from
        private MainMenu _mainMenu;
        private DialogResult _result = DialogResult.Cancel;
        private RapidSymbol[] _rdic;                 // We need all RAPID data of the correct type in this array
        private RapidSymbol _selectedData;           // The data which we have selected in the list
        private TuneDataType _dataType;                  // The type of data in the program we want to select (Welding or Weaving)
        #endregion

        #region Constructors
        ///<summary> Constructor of the SelectDataDialog class </summary>
        ///<param name="rdic"> All data of the correct type </param>
        ///<param name="type"> The type of which data we want to select </param> 
        internal SelectDataDialog(RapidSymbol[] rdic, TuneDataType type)
        {
            _rdic = rdic;                               // This array includes all the data with the correct type
            _dataType = type;                           // This is the datatype which should be used (WeldData/WeaveData)

            // The blocking indicator is hidden before the controls are built so it never shows
            // while the list is filled.
            HideBlockingIndicator = true;               // Turn of the 'blocked-indicator'
            InitializeComponent();                      // Standard Windows Form method - Init the component  
            // Init must follow InitializeComponent because it fills _listViewData; rdic must not
            // be null or the loop throws.
            Init();
        }
        #endregion

        #region Destructor
        /// <summary> Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Dispose errors are traced rather than thrown, so a failing close does not abort the
            // caller.
            try
            {
                if (!IsDisposed)
                {
                    if (disposing)
                    {
                        // Only the reference to the symbols is dropped; the symbols themselves are
                        // not disposed here.
                        if (_rdic != null)
                            _rdic = null;
                    }
                }
                base.Dispose(disposing);
            }
            catch (Exception exc)
            {
                ExceptionHelp.TraceHandledSystemExceptions(this, "Dispose", exc);
            }
        }
        #endregion

        #region Properties
        /// <summary> The result from the dialog </summary>
        public DialogResult Result { get { return _result; } }

        /// <summary> The selected data </summary>
        public RapidSymbol SelectedData { get { return _selectedData; } }
        #endregion

        #region Member Functions
        /// <summary> Private initialization method, called only by the constructor </summary>
        private void InitializeComponent()
        {
            // Init the List View
            _listViewData = new ListView();
            _listViewData.View = View.SmallIcon;
            _listViewData.Location = new Point(0, -1);
            _listViewData.ForeColor = Color.Green;
            _listViewData.ItemHeigth = 30;
            _listViewData.ShowNumberOfItems = true;
            _listViewData.ShowSelection = true;
            _listViewData.Size = new Size(MainPanel.Size.Width, 224);
            _listViewData.Sorting = DRAVEVIO.Robotics.Tps.Windows.Forms.SortOrder.Ascending;
            _listViewData.Columns.Add(string.Empty, _listViewData.Width, HorizontalAlignment.Left);
            _listViewData.Columns.Add(string.Empty, _listViewData.Width, HorizontalAlignment.Left);
            _listViewData.Columns.Add(string.Empty, _listViewData.Width, HorizontalAlignment.Left);

            // I huge hack (the columns showed up to be as wide as the listview, but that was not what was desired),
            // but this seems to have solved the problem.
            int eachColWidth = _listViewData.Width / 3;
            foreach (ColumnHeader ch in _listViewData.Columns)
                ch.Width = eachColWidth;

            _mainMenu = new MainMenu();
            Menu = _mainMenu;

            // init the dialog menu items
            ActionItemEnabled = true;
            CancelItemEnabled = true;

            LabelItem.Text = String.Empty;
            LabelItemType.Text = String.Empty;
            LabelDescription.Text = _dataType.ToString().ToLower();

            switch (_dataType)
            {
                case TuneDataType.Welddata:
                    LabelAction.Text = _tpsRm.GetString("OPT560_AWTUN_TXT_SELWELDDATA");
                    break;

                case TuneDataType.Weavedata:
                    LabelAction.Text = _tpsRm.GetString("OPT560_AWTUN_TXT_SELWEAVEDATA");
                    break;
            }
            
            MainPanel.Controls.Add(_listViewData);
        }

        // Init all, not only this control
        private void Init()
        {
            ListViewItem item;

            // populate the list box with the dictionary entries
            foreach (RapidSymbol rd in _rdic)
            {
                // Items show the symbol name and keep the symbol itself in Tag, which
                // ActionItem_Click reads back.
                item = new ListViewItem(rd.Name);
                item.Tag = rd;
                _listViewData.Items.Add(item);
            }

            // Sorting after all items are added gives ascending order by name regardless of the
            // order of rdic.
            _listViewData.Sort();
        }

        protected override void ActionItem_Click(object sender, EventArgs e)
        {
            // With nothing selected the action is ignored and the dialog stays open, so
            // SelectedData is only set together with an OK result.
            if (_listViewData.SelectedItem != null)
            {
                _selectedData = (RapidSymbol)_listViewData.SelectedItem.Tag;
                _result = DialogResult.OK;
                CloseMe();

            }
        }

        /// <summary>
        /// Cancel leaves SelectedData as it was, so callers should check Result before reading it.
        /// </summary>
        protected override void CancelItem_Click(object sender, EventArgs e)
        {
            _result = DialogResult.Cancel;
            CloseMe();
        }
        #endregion
    }
    #endregion
}
