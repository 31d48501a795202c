/*
 * Holds the arc weld system settings: a flat record of 57 values mixing booleans, integers, floats
 * and two device name strings, converted to and from RAPID data text. FillFromString splits the
 * text with DataTextHelper and reads each item by a fixed index from 0 to 56. ToString lists the
 * same fields in the identical order for DataTextHelper.CreateValues. Adding, removing or moving a
 * field means updating the declarations, every later index in FillFromString and the array in
 * ToString together. Otherwise values shift into the wrong fields.
 */
using System;
using System.Collections;
using System.Globalization;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Tps.Resources;

namespace DRAVEVIO.Robotics.Processes.Arc
{
	/// <summary>
	/// Structure for Arc Weld System Data
	/// </summary>
	public struct AwSysData : IRapidData
	{
		/// <summary>
		/// Declaration order here follows the item order that FillFromString reads and ToString
		/// writes, grouped by feature.
		/// </summary>
		public bool restart_on;
		public float restart_dist;
		public float regain_speed;
		public int no_of_retries;
		
		public bool scrape_on;	
		public bool scrape_opt_on;
		public float scrape_width;
		public float scrape_dir;
		public float scrape_cy_time;
		
		public bool ignition_on;
		public bool ign_mov_delay_on;
		public bool delay_dist_on;
		
		public bool heat_on;
		
		public bool weave_on;
		public bool weavesync_on;

		public int track_type;

		public bool fill_on;
		
		public bool burnback_on;
		public bool burnb_volt_on;
		
		public bool rollback_on;
		public bool rollb_wiref_on;
		
		public bool override_on;
		
		public bool precond_on;
		public bool autoinhib_on;
		
		public bool uses_sched;
		public bool uses_voltage;
		public bool uses_current;
		public bool uses_wirefeed;
		public bool uses_twinwire;
		public bool uses_tuning;
		public bool heat_as_time;
		
		public float ign_timeout;
		public float arc_ok_delay;
		public float arc_preset;
		public int schedport_type;
		
		public float postflow_timeout;
		
		public float ptrn_sync_left;
		public float ptrn_sync_right;
		
		public float max_blind;
		public float max_corr;
		public float max_inc_corr;
		
		public int track_system;
		public float sensor_freq;
		
		public float ipol_servo_dly;
		public float ipol_corr_gain;
		public float servo_sens_fact;
		
		public float corr_filter;
		public float ipol_corr_filt;
		public float servo_corr_filt;
		
		public float err_ramp_in;
		public float err_ramp_out;
		public float cb_angle;

		/// <summary>
		/// In a default struct these are null until FillFromString assigns them.
		/// </summary>
		public String opt_device_name;
		public String awc_device_name;

		public bool uses_mode;
		public bool cool_time_on;
        public bool CapAPTRSetupDone;

		/// <summary>
		/// A text with fewer than 57 items fails at the first missing index. Because one try block
		/// covers every assignment, the fields before that index are already overwritten when the
		/// failure occurs.
		/// </summary>
		public void FillFromString(string newValue)
		{
			try
			{
				// GetInternalData yields the inner text and GetValues splits it into the item
				// list. Every index below assumes the item order that GetValues returns.
				string values = DataTextHelper.GetInternalData(newValue);
				ArrayList strList = DataTextHelper.GetValues(values);
				
				// Boolean.Parse accepts "True" or "false" in any letter case and throws on
				// anything else, such as "1". bool.ToString in ToString writes "True" or "False",
				// which parses back.
				this.restart_on = Boolean.Parse((string)strList[0]);
				this.restart_dist = Single.Parse((string)strList[1], CultureInfo.InvariantCulture);
				this.regain_speed = Single.Parse((string)strList[2], CultureInfo.InvariantCulture);
				// Integer items are parsed with the current culture, matching the plain ToString()
				// calls in ToString, whereas every float uses the invariant culture on both sides.
				this.no_of_retries = Int32.Parse((string)strList[3]);

				this.scrape_on = Boolean.Parse((string)strList[4]);
				this.scrape_opt_on = Boolean.Parse((string)strList[5]);
				this.scrape_width = Single.Parse((string)strList[6], CultureInfo.InvariantCulture);
				this.scrape_dir = Single.Parse((string)strList[7], CultureInfo.InvariantCulture);
				this.scrape_cy_time = Single.Parse((string)strList[8], CultureInfo.InvariantCulture);
				
				this.ignition_on = Boolean.Parse((string)strList[9]);
				this.ign_mov_delay_on = Boolean.Parse((string)strList[10]);
				this.delay_dist_on = Boolean.Parse((string)strList[11]);
				
				this.heat_on = Boolean.Parse((string)strList[12]);
				
				this.weave_on = Boolean.Parse((string)strList[13]);
				this.weavesync_on = Boolean.Parse((string)strList[14]);

				// track_type is read as Int32, so an item such as "2.0" throws here and leaves all
				// later fields unfilled.
				this.track_type = Int32.Parse((string)strList[15]);
				
				this.fill_on = Boolean.Parse((string)strList[16]);
				
				this.burnback_on = Boolean.Parse((string)strList[17]);
				this.burnb_volt_on = Boolean.Parse((string)strList[18]);
				
				this.rollback_on = Boolean.Parse((string)strList[19]);
				this.rollb_wiref_on = Boolean.Parse((string)strList[20]);
				
				this.override_on = Boolean.Parse((string)strList[21]);
				
				this.precond_on = Boolean.Parse((string)strList[22]);
				this.autoinhib_on = Boolean.Parse((string)strList[23]);
				
				this.uses_sched  = Boolean.Parse((string)strList[24]);
				this.uses_voltage  = Boolean.Parse((string)strList[25]);
				this.uses_current  = Boolean.Parse((string)strList[26]);
				this.uses_wirefeed  = Boolean.Parse((string)strList[27]);
				this.uses_twinwire  = Boolean.Parse((string)strList[28]);
				this.uses_tuning  = Boolean.Parse((string)strList[29]);
				this.heat_as_time  = Boolean.Parse((string)strList[30]);
				
				// The timing floats parse with the invariant culture, so "0.5" gives 0.5 on any
				// machine and is written back as "0.5".
				this.ign_timeout = Single.Parse((string)strList[31], CultureInfo.InvariantCulture);
				this.arc_ok_delay = Single.Parse((string)strList[32], CultureInfo.InvariantCulture);
				this.arc_preset = Single.Parse((string)strList[33], CultureInfo.InvariantCulture);
				this.schedport_type = Int32.Parse((string)strList[34]);
				
				this.postflow_timeout = Single.Parse((string)strList[35], CultureInfo.InvariantCulture);
				
				this.ptrn_sync_left = Single.Parse((string)strList[36], CultureInfo.InvariantCulture);
				this.ptrn_sync_right = Single.Parse((string)strList[37], CultureInfo.InvariantCulture);
				
				this.max_blind = Single.Parse((string)strList[38], CultureInfo.InvariantCulture);
				this.max_corr = Single.Parse((string)strList[39], CultureInfo.InvariantCulture);
				this.max_inc_corr = Single.Parse((string)strList[40], CultureInfo.InvariantCulture);
				
				this.track_system = Int32.Parse((string)strList[41]);
				this.sensor_freq = Single.Parse((string)strList[42], CultureInfo.InvariantCulture);
				
				this.ipol_servo_dly = Single.Parse((string)strList[43], CultureInfo.InvariantCulture);
				this.ipol_corr_gain = Single.Parse((string)strList[44], CultureInfo.InvariantCulture);
				this.servo_sens_fact = Single.Parse((string)strList[45], CultureInfo.InvariantCulture);
				
				this.corr_filter = Single.Parse((string)strList[46], CultureInfo.InvariantCulture);
				this.ipol_corr_filt = Single.Parse((string)strList[47], CultureInfo.InvariantCulture);
				this.servo_corr_filt = Single.Parse((string)strList[48], CultureInfo.InvariantCulture);
				
				this.err_ramp_in = Single.Parse((string)strList[49], CultureInfo.InvariantCulture);
				this.err_ramp_out = Single.Parse((string)strList[50], CultureInfo.InvariantCulture);
				this.cb_angle = Single.Parse((string)strList[51], CultureInfo.InvariantCulture);

				// The device names are stored exactly as GetValues returned them, with no
				// conversion or validation, and ToString writes them back unchanged.
				this.opt_device_name = (string)strList[52];
				this.awc_device_name = (string)strList[53];

				this.uses_mode = Boolean.Parse((string)strList[54]);
				this.cool_time_on = Boolean.Parse((string)strList[55]);

				// Index 56 is the last item read; any items after it are ignored.
				this.CapAPTRSetupDone = Boolean.Parse((string)strList[56]);
			}
			catch(System.Exception ex)
			{
				// Any exception from parsing, casting or indexing ends the fill here. The struct
				// then holds new values before the failing index and old values from it onward.
				ExceptionHandler.HandleException("AwSysData", "FillFromString", ex);
			}
		}// FillFromString
		
		public override string ToString()
		{
			// Each value's position in this array must equal its index in FillFromString. For
			// example, scrape_cy_time is item 8 in both, and inserting a value before it without
			// shifting the parse indices would load the wrong text into each later field.
			return DataTextHelper.CreateValues(new string[] {
				restart_on.ToString(),
				restart_dist.ToString(CultureInfo.InvariantCulture),
				regain_speed.ToString(CultureInfo.InvariantCulture),
				no_of_retries.ToString(),

				scrape_on.ToString(),
				scrape_opt_on.ToString(),
				scrape_width.ToString(CultureInfo.InvariantCulture),
				scrape_dir.ToString(CultureInfo.InvariantCulture),
				scrape_cy_time.ToString(CultureInfo.InvariantCulture),

				ignition_on.ToString(CultureInfo.InvariantCulture),
				ign_mov_delay_on.ToString(),
				delay_dist_on.ToString(),

				heat_on.ToString(),
				weave_on.ToString(),
				weavesync_on.ToString(),

				track_type.ToString(),

				fill_on.ToString(),

				burnback_on.ToString(),
				burnb_volt_on.ToString(),

				rollback_on.ToString(),
				rollb_wiref_on.ToString(),

				override_on.ToString(),

				precond_on.ToString(),
				autoinhib_on.ToString(),

				uses_sched.ToString(),
				uses_voltage.ToString(),
				uses_current.ToString(),
				uses_wirefeed.ToString(),
				uses_twinwire.ToString(),
				uses_tuning.ToString(),
				heat_as_time.ToString(),

				ign_timeout.ToString(CultureInfo.InvariantCulture),
				arc_ok_delay.ToString(CultureInfo.InvariantCulture),
				arc_preset.ToString(CultureInfo.InvariantCulture),
				schedport_type.ToString(),

				postflow_timeout.ToString(CultureInfo.InvariantCulture),

				ptrn_sync_left.ToString(CultureInfo.InvariantCulture),
				ptrn_sync_right.ToString(CultureInfo.InvariantCulture),

				max_blind.ToString(CultureInfo.InvariantCulture),
				max_corr.ToString(CultureInfo.InvariantCulture),
				max_inc_corr.ToString(CultureInfo.InvariantCulture),

				track_system.ToString(),
				sensor_freq.ToString(CultureInfo.InvariantCulture),

				ipol_servo_dly.ToString(CultureInfo.InvariantCulture),
				ipol_corr_gain.ToString(CultureInfo.InvariantCulture),
				servo_sens_fact.ToString(CultureInfo.InvariantCulture),

				corr_filter.ToString(CultureInfo.InvariantCulture),
				ipol_corr_filt.ToString(CultureInfo.InvariantCulture),
				servo_corr_filt.ToString(CultureInfo.InvariantCulture),

				err_ramp_in.ToString(CultureInfo.InvariantCulture),
				err_ramp_out.ToString(CultureInfo.InvariantCulture),
				cb_angle.ToString(CultureInfo.InvariantCulture),

				opt_device_name,
				awc_device_name,

				uses_mode.ToString(),
				cool_time_on.ToString(),

				CapAPTRSetupDone.ToString() });
		} // ToString

	}; // AwSysData

}//namespace // DRAVEVIO.Robotics.Processes.Arc
