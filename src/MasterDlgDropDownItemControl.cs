/*
 * A 218×40 row of the robot drop-down that shows a robot name and a blocking indicator. Clicks on
 * either child are re-raised as the row's own Click, so the owner's one handler sees the row as
 * sender and can read its Tag.
 */
namespace DRAVEVIO.Robotics.Processes.Arc
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using DRAVEVIO.Robotics.Tps.Resources;
	using DRAVEVIO.Robotics.Tps.Windows.Forms;
    using DRAVEVIO.Robotics.Taf.Base;

	/// <summary>
	/// Drop-down item showing a welding robot and its blocking state.
	/// </summary>
	public class MasterDlgDropDownItemControl : TpsControl
	{
		#region Data

		#region Private Data

		/// <summary>
		/// 78 pixels wide: 4 + 70 + 4.
		/// </summary>
		private const int _RobotLabelWidth = 4 + 70 + 4;

		// Controls
		private TpsLabel _robotLabel;
		private ArcCtrlBlockingIndicator _blockingIndicator;

		#endregion //Private Data

		#endregion //Data

		#region Public Properties

		public string Robot
		{
			get
			{
				return _robotLabel.Text;
			}

			set
			{
				_robotLabel.Text = value;
			}
		}

		public bool BlockWelding
		{
			get
			{
				return _blockingIndicator.BlockWelding;
			}

			set
			{
				_blockingIndicator.BlockWelding = value;
			}
		}

		public bool BlockWeaving
		{
			get
			{
				return _blockingIndicator.BlockWeaving;
			}

			set
			{
				_blockingIndicator.BlockWeaving = value;
			}
		}

		public bool BlockTracking
		{
			get
			{
				return _blockingIndicator.BlockTracking;
			}

			set
			{
				_blockingIndicator.BlockTracking = value;
			}
		}

		public bool BlockAll
		{
			get
			{
				return _blockingIndicator.BlockAll;
			}

			set
			{
				_blockingIndicator.BlockAll = value;
			}
		}
		#endregion //Public Properties

		#region Public Member Functions


		public MasterDlgDropDownItemControl()
		{
			InitializeComponent();
		}

		#endregion //Public Member Functions

		#region Private Member Functions

		private void InitializeComponent()
		{
			//
			// The active welding robot's label
			//
			_robotLabel							= new TpsLabel();

			_robotLabel.Bounds					= new Rectangle( 2, 10, _RobotLabelWidth, 20 );
			_robotLabel.Click					+= new System.EventHandler( this.MasterDlgDropDownItemControl_Click );

			_blockingIndicator					= new ArcCtrlBlockingIndicator();
			_blockingIndicator.Location			= new Point(4+70+2, 8);
			_blockingIndicator.Click			+= new System.EventHandler( this.MasterDlgDropDownItemControl_Click );

			Controls.Add( _robotLabel );
			Controls.Add( _blockingIndicator );

			Size								= new Size(218, 40);
		}


		/// <summary>
		/// Forwarding through OnClick makes the row, not the child control, the sender of the Click
		/// event.
		/// </summary>
		private void MasterDlgDropDownItemControl_Click(object sender, System.EventArgs e)
		{
			OnClick( e );
		}

		#endregion //Private Member Functions
	}
}
