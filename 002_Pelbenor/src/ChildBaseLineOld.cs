/*
 * Keeps a rolling buffer of readings for each of four channels, fed by ADC/DAC status events from
 * Com or PelbenorCom, and draws them on a graph. While running, it corrects the DAC output of
 * old-style channels when a reading leaves the range 0 to Deviation/1000, and sends the new
 * outputs. A channel counts as stable after Time*2 samples in a row without a correction and while
 * its buffer stays in the window. Window settings live in FormState, which comes from Profile.
 * Static members work through the single instance, so the form must be built before Start, Stop,
 * Average or IsStable is called.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Pelbenor
{
	public partial class ChildBaseLineOld : FormChild
	{
		#region Types

		/// <summary>
		/// Colors are kept as ARGB ints and turned back with Color.FromArgb in the constructor and
		/// in ColorSync.
		/// </summary>
		[XmlType("ChildBaseLineOldState")]
		public class FormState
		{
			public bool Reduced1 = true;
			public bool Reduced2 = true;
			public bool Zoom = true;
			public int Color1 = System.Drawing.Color.White.ToArgb();
			public int Color2 = System.Drawing.Color.White.ToArgb();
			public int Color3 = System.Drawing.Color.White.ToArgb();
			public int Color4 = System.Drawing.Color.White.ToArgb();
			public int Color5 = System.Drawing.Color.Silver.ToArgb();
			public bool Graph1 = true;
			public bool Graph2 = true;
			public bool Graph3 = true;
			public bool Graph4 = true;
		}

		/// <summary>
		/// Time, Deviation, Step and FastJump are copied from the device config in
		/// ConfigBase_ConfigChanged and stay 0 until that first runs. Deviation, Step and FastJump
		/// are in thousandths of a reading, so the code multiplies readings by 1000 or divides
		/// these values by 1000 before comparing them.
		/// </summary>
		class Info
		{
			public int Time;
			public int Deviation;
			public int Step;
			public int FastJump;
			/// <summary>
			/// Index 0..3 matches holor1..4, checkBox1..4, labelIn1..4 and labelOut1..4.
			/// </summary>
			public Channel[] Channels = new Channel[4]{ new Channel(), new Channel(), new Channel(), new Channel() };
			public bool IsRunning = false;
			public bool IsStable = false;
			public bool IsTest = false;
			public class Channel
			{
				/// <summary>
				/// Exist is set only in the constructor, Enabled comes from config, and Visible
				/// comes from the check boxes. Redraw draws a channel only when all three are true.
				/// </summary>
				public bool Exist = false;
				public bool Enabled = false;
				public bool Visible = false;
				public double LastValue = 0;
				/// <summary>
				/// Rolling buffer. It is null before the first sample and after Reset.
				/// </summary>
				public double[] Data = null;
				/// <summary>
				/// Counts samples since the last correction or Reset.
				/// </summary>
				public int Stable = 0;
				public double Average = 0;
				/// <summary>
				/// Recomputed only for new-style channels, so for the others it stays true.
				/// </summary>
				public bool InWindow = true;
			}
		}

		#endregion

		/// <summary>
		/// While set, samples are still recorded, but no DAC corrections are worked out.
		/// </summary>
		static bool _halted = false;
		FormState _state = new FormState();
		Info _info = new Info();
		/// <summary>
		/// Marks that the all-zero output for the current test period has been sent, so it goes out
		/// once per period.
		/// </summary>
		bool _test = false;
		/// <summary>
		/// Set by the manual stable button so that the next CheckStability keeps the hand-set value
		/// instead of recomputing it.
		/// </summary>
		bool _stabilityOverride = false;

		public static bool IsStable { get { return _instance._info.IsStable; } }
		public static bool Halted { set { _halted = value; } }

		#region Graph

		/// <summary>
		/// Copies the data of each drawable channel, so the graph never holds the live buffers. For
		/// new-style channels, each sample is shifted by Average − Deviation/2000 so that the
		/// average sits mid-window. Example: Deviation 20 and Average 1.5 give a sample 1.51 drawn
		/// at 0.02.
		/// </summary>
		private void Redraw()
		{
			// Entries for channels that are not drawn stay null.
			double[][] data = new double[4][];
			for( int i = 0; i < 4; i++ )
				if( _info.Channels[i].Exist && _info.Channels[i].Enabled && _info.Channels[i].Visible && _info.Channels[i].Data != null )
				{
					data[i] = new double[_info.Channels[i].Data.Length];
					_info.Channels[i].Data.CopyTo( data[i], 0 );

					if( Common.IsChannelNew( i ) )
					{
						for( int j = 0; j < data[i].Length; j++ )
							data[i][j] -= _info.Channels[i].Average - _info.Deviation / 1000.0 / 2.0;
					}
				}

			// The auto-zoom range starts as 0..Deviation/1000, grows to fit every drawn sample
			// with the same shift, then gets a 10% larger span and a 5% lower margin. Example:
			// Time 60 with values 0..0.02 gives ZoomX 66, ZeroX −3, ZoomY 0.022 and ZeroY −0.001.
			if( _state.Zoom )
			{
				double max = _info.Deviation / 1000.0;
				double min = 0;
				for( int i = 0; i < 4; i++ )
					if( _info.Channels[i].Exist && _info.Channels[i].Enabled && _info.Channels[i].Visible && _info.Channels[i].Data != null )
					{
						foreach( double j in _info.Channels[i].Data )
						{
							double v = Common.IsChannelNew( i ) ? j - _info.Channels[i].Average + _info.Deviation / 1000.0 / 2.0 : j;
							if( v > max )
								max = v;
							if( v < min )
								min = v;
						}
					}

				if( max != Double.MinValue && min != Double.MaxValue )
				{
					graph.ZoomX = _info.Time * 1.1;
					graph.ZoomY = ( max - min ) * 1.1;
					graph.ZeroX = -_info.Time * 0.05;
					graph.ZeroY = min - ( max - min ) * 0.05;
				}
			}

			graph.Load( data, _info.Time, _info.Deviation / 1000.0, null );
		}

		#endregion

		/// <summary>
		/// _instance is set before Start can run further down, because Start goes through it.
		/// </summary>
		public ChildBaseLineOld()
		{
			InitializeComponent();
			hider1.Init();
			hider2.Init();

			_instance = this;

			ToolbarIcon = Res.GetIcon( "Childs.BaseLine.ico" );

			// Grid steps: 10, 30 or 60 along X, and decades from 0.001 to 10 along Y.
			graph.GridX = new double[3]{ 10, 30, 60 };
			graph.GridY = new double[5]{ 0.001, 0.01, 0.1, 1, 10 };
			graph.Load( null, 0, 0, null );
			graph.ZoomLimits( 3000, 200, 1, 0.001 );
			graph.NameX = Lngo.Txt( "ChildBaseLineOld.ortX" );
			graph.NameY = Lngo.Txt( "ChildBaseLineOld.ortY" );

			// The controls of a channel are shown only when the channel exists; those of absent
			// channels keep their designer visibility.
			if( Channel.Instance.IsChannel( 0 ) )
			{
				_info.Channels[0].Exist = true;
				holor1.Visible = true;
				checkBox1.Visible = true;
				checkBox1.Text = Channel.Instance.ChannelName( 0 );
				labelIn1.Visible = true;
				labelOut1.Visible = true;
			}
			if( Channel.Instance.IsChannel( 1 ) )
			{
				_info.Channels[1].Exist = true;
				holor2.Visible = true;
				checkBox2.Visible = true;
				checkBox2.Text = Channel.Instance.ChannelName( 1 );
				labelIn2.Visible = true;
				labelOut2.Visible = true;
			}
			if( Channel.Instance.IsChannel( 2 ) )
			{
				_info.Channels[2].Exist = true;
				holor3.Visible = true;
				checkBox3.Visible = true;
				checkBox3.Text = Channel.Instance.ChannelName( 2 );
				labelIn3.Visible = true;
				labelOut3.Visible = true;
			}
			if( Channel.Instance.IsChannel( 3 ) )
			{
				_info.Channels[3].Exist = true;
				holor4.Visible = true;
				checkBox4.Visible = true;
				checkBox4.Text = Channel.Instance.ChannelName( 3 );
				labelIn4.Visible = true;
				labelOut4.Visible = true;
			}

			if( Profile.Instance.NewIR || Profile.Instance.NewTC )
				groupBoxOutputs.Text = Lngo.Txt( "ChildBaseLineOld.Averages" );

			Pelbenor.Layout.RegisterWindow( this );
			// The check boxes fire CheckedChanged only when the value changes. That is what sets
			// Channel.Visible and redraws. A saved false leaves Visible at its default false,
			// which agrees with it.
			_state = Profile.Instance.ChildBaseLineOldState;

			hider1.IsReduced = _state.Reduced1;
			hider2.IsReduced = _state.Reduced2;
			checkBoxAutoZoom.Checked = _state.Zoom;
			// Absent channels are not checked, so they never become Visible.
			if( _info.Channels[0].Exist ) checkBox1.Checked = _state.Graph1;
			if( _info.Channels[1].Exist ) checkBox2.Checked = _state.Graph2;
			if( _info.Channels[2].Exist ) checkBox3.Checked = _state.Graph3;
			if( _info.Channels[3].Exist ) checkBox4.Checked = _state.Graph4;
			holor1.BackColor = System.Drawing.Color.FromArgb( _state.Color1 );
			holor2.BackColor = System.Drawing.Color.FromArgb( _state.Color2 );
			holor3.BackColor = System.Drawing.Color.FromArgb( _state.Color3 );
			holor4.BackColor = System.Drawing.Color.FromArgb( _state.Color4 );
			holor5.BackColor = System.Drawing.Color.FromArgb( _state.Color5 );
			graph.Color1 = holor1.BackColor;
			graph.Color2 = holor2.BackColor;
			graph.Color3 = holor3.BackColor;
			graph.Color4 = holor4.BackColor;
			graph.Color5 = holor5.BackColor;

			// Both status sources lead into StateUpdate, and config changes lead into
			// ConfigBase_ConfigChanged.
			Com.ComEvent += Com_ComEvent;
			PelbenorCom.StatusUpdated += PelbenorCom_StatusUpdated;
			ConfigBase.Changed += ConfigBase_ConfigChanged;
			// When not offline, running starts at once, with no button press.
			if( !App.IsOfflineMode )
				Start();

			// The manual run, reset, stable and test controls show only above the CommonUser
			// level.
			groupBoxPowerUser.Visible = App.UserLevel > (int)UserType.CommonUser;
			groupBoxTest.Visible = App.UserLevel > (int)UserType.CommonUser;
		}

		private void PelbenorCom_StatusUpdated()
		{
			StateUpdate( PelbenorCom.Adc, PelbenorCom.Dac );
		}
		private void Com_ComEvent()
		{
			StateUpdate( Com.Adc, Com.Dac );
		}

		/// <summary>
		/// Label updates always happen. Recording, correction, redraw and the stability check
		/// happen only while running. adc and dac are read at indexes 0..3.
		/// </summary>
		private void StateUpdate( double[] adc, double[] dac )
		{
			#region Channels

			labelIn1.Text = adc[0].ToString( "F3", App.NumberFormat );
			labelIn2.Text = adc[1].ToString( "F3", App.NumberFormat );
			labelIn3.Text = adc[2].ToString( "F3", App.NumberFormat );
			labelIn4.Text = adc[3].ToString( "F3", App.NumberFormat );

			toolTip.SetToolTip( labelIn1, _info.Channels[0].Average.ToString( "F3", App.NumberFormat ) );
			toolTip.SetToolTip( labelIn2, _info.Channels[1].Average.ToString( "F3", App.NumberFormat ) );
			toolTip.SetToolTip( labelIn3, _info.Channels[2].Average.ToString( "F3", App.NumberFormat ) );
			toolTip.SetToolTip( labelIn4, _info.Channels[3].Average.ToString( "F3", App.NumberFormat ) );

			// For new-style channels, the output label shows the running average instead of the
			// DAC value.
			if( Common.IsChannelNew( 0 ) ) labelOut1.Text = _info.Channels[0].Average.ToString( "F3", App.NumberFormat );
			else labelOut1.Text = dac[0].ToString( "F3", App.NumberFormat );
			if( Common.IsChannelNew( 1 ) ) labelOut2.Text = _info.Channels[1].Average.ToString( "F3", App.NumberFormat );
			else labelOut2.Text = dac[1].ToString( "F3", App.NumberFormat );
			if( Common.IsChannelNew( 2 ) ) labelOut3.Text = _info.Channels[2].Average.ToString( "F3", App.NumberFormat );
			else labelOut3.Text = dac[2].ToString( "F3", App.NumberFormat );
			if( Common.IsChannelNew( 3 ) ) labelOut4.Text = _info.Channels[3].Average.ToString( "F3", App.NumberFormat );
			else labelOut4.Text = dac[3].ToString( "F3", App.NumberFormat );

			// The TC channel shifts which ADC readings the input labels show. Case 0 puts adc[2]
			// and adc[3] on labels 1 and 2, and case 1 puts them on labels 2 and 3. For old TC,
			// the affected output labels show dac[2]. Any other value keeps the plain mapping.
			switch( Devices.Current.GetTCChannel() )
			{
				case 0:
					labelIn1.Text = adc[2].ToString( "F3", App.NumberFormat );
					labelIn2.Text = adc[3].ToString( "F3", App.NumberFormat );
					if( !Profile.Instance.NewTC )
					{
						labelOut1.Text = dac[2].ToString( "F3", App.NumberFormat );
						labelOut2.Text = dac[2].ToString( "F3", App.NumberFormat );
					}
					break;
				case 1:
					labelIn2.Text = adc[2].ToString( "F3", App.NumberFormat );
					labelIn3.Text = adc[3].ToString( "F3", App.NumberFormat );
					if( !Profile.Instance.NewTC )
					{
						labelOut2.Text = dac[2].ToString( "F3", App.NumberFormat );
						labelOut3.Text = dac[2].ToString( "F3", App.NumberFormat );
					}
					break;
				case 2:
					if( !Profile.Instance.NewTC )
						labelOut4.Text = dac[2].ToString( "F3", App.NumberFormat );
					break;
			}

			#endregion

			#region IR

			if( !_info.IsRunning ) return;

			bool update = false;
			// A copy of the current outputs, so only the corrected entries change when it is sent.
			double[] newdac = (double[])dac.Clone();
			for( int i = 0; i < 4; i++ )
			{
				if( !_info.Channels[i].Exist || !_info.Channels[i].Enabled )
					continue;

				// The ADC index. IR channels read adc[i], and others read adc[i + 2 − TCChannel].
				// Example: TC channel 1 makes channel 1 read adc[2] and channel 2 read adc[3].
				int d = i;
				if( !Common.IsChannelIR( i ) ) d = i + 2 - Devices.Current.GetTCChannel();

				System.Collections.ArrayList list = new System.Collections.ArrayList();
				if( _info.Channels[i].Data != null )
					list = new System.Collections.ArrayList( _info.Channels[i].Data );

				// The buffer is trimmed to Time*2 before the new sample is added, so it holds at
				// most Time*2+1 values.
				while( list.Count > _info.Time * 2 )
					list.RemoveAt(0);

				double v = adc[d];
				// Sensitive channels are scaled down by SensitiveFactor from the config; the TC
				// correction below uses the raw adc[d].
				if( Devices.IsChannelSensitive( i ) )
					v /= ( Devices.Current.GetConfig() as Common.IWater ).SensitiveFactor;

				list.Add( v );
				_info.Channels[i].LastValue = v;

				_info.Channels[i].Data = (double[])list.ToArray( typeof( double ) );
				double sum = 0;
				foreach( double j in _info.Channels[i].Data )
					sum += j;
				// The average covers the whole buffer, new sample included.
				_info.Channels[i].Average = sum / _info.Channels[i].Data.Length;
				_info.Channels[i].Stable++;

				if( Common.IsChannelNew( i ) )
				{
					// The channel is in the window only if every buffered sample is within Average
					// ± Deviation/2000. Example: Deviation 20 allows ±0.01.
					bool iw = true;
					if( _info.Channels[i].Exist && _info.Channels[i].Enabled )
						for( int j = 0; j < _info.Channels[i].Data.Length; j++ )
							if( _info.Channels[i].Data[j] > _info.Channels[i].Average + _info.Deviation / 2000.0 || _info.Channels[i].Data[j] < _info.Channels[i].Average - _info.Deviation / 2000.0 )
								iw = false;
					_info.Channels[i].InWindow = iw;
				}
				
				if( !_halted && !Common.IsChannelNew( i ) )
				{
					// The latest sample is checked against 0..Deviation/1000. A jump beyond
					// FastJump takes half the reading off this channel's DAC; otherwise the DAC
					// moves Step/1000 toward range. Example: Deviation 20, FastJump 100 and Step 5
					// give 0.5 → −0.25, 0.03 → −0.005 and −0.002 → +0.005.
					if( Common.IsChannelIR( i ) )
					{
						if( _info.Channels[i].Data[_info.Channels[i].Data.Length-1] * 1000.0 > _info.Deviation || _info.Channels[i].Data[_info.Channels[i].Data.Length-1] < 0 )
						{
							_info.Channels[i].Stable = 0;
							if( Math.Abs( _info.Channels[i].Data[_info.Channels[i].Data.Length-1] * 1000.0 ) > _info.FastJump ) // quick jump
								newdac[i] -= _info.Channels[i].Data[_info.Channels[i].Data.Length-1] / 2;
							else
								newdac[i] -= _info.Step / 1000.0 * ( _info.Channels[i].Data[_info.Channels[i].Data.Length-1] > 0 ? 1 : -1 );
							update = true;
						}
					}
					else // TC
					{
						// Only the channel mapped to ADC index 2 is corrected, always on DAC
						// output 2, and a quick jump takes a quarter of the reading.
						if( d == 2 && ( adc[d] * 1000.0 > _info.Deviation || adc[d] < 0 ) )
						{
							_info.Channels[i].Stable = 0;
							if( Math.Abs( adc[d] * 1000.0 ) > _info.FastJump ) // quick jump
								newdac[2] -= adc[d] / 4;
							else
								newdac[2] -= _info.Step / 1000.0 * ( adc[d] > 0 ? 1 : -1 );
							update = true;
						}
					}
				}

			}
			// Test mode suppresses all corrections. The first update after entering it sends an
			// all-zero output once, and leaving test mode clears _test so the next entry sends
			// again.
			if( _info.IsTest )
			{
				update = false;
				if( !_test )
				{
					newdac = new double[4];
					update = true;
					_test = true;
				}
			}
			else
				_test = false;

			if( update )
			{
				// The old or new protocol is chosen per send.
				if( Devices.IsOldCom )
					Com.SendSetDac( newdac );
				else
					PelbenorCom.SendSetDac( newdac );
			}

			Redraw();

			#endregion

			CheckStability();
		}

		/// <summary>
		/// Stable means every existing enabled channel has Stable ≥ Time*2 and is InWindow.
		/// Example: Time 60 needs 120 samples without a correction. With no enabled channel, the
		/// result is true.
		/// </summary>
		private void CheckStability()
		{
			// After a manual toggle, exactly one check is skipped.
			if( _stabilityOverride )
			{
				_stabilityOverride = false;
				return;
			}

			bool stable = true;
			for( int i = 0; i < 4; i++ )
				if( _info.Channels[i].Exist && _info.Channels[i].Enabled )
					if( _info.Channels[i].Stable < _info.Time * 2 || !_info.Channels[i].InWindow )
						stable = false;

			diodeStable.State = stable;
			_info.IsStable = stable;
		}

		#region Start Stop

		/// <summary>
		/// Clears stability but keeps the buffers, so Stable counts carry over.
		/// </summary>
		private void StartInvoked()
		{
			_info.IsStable = false;
			_info.IsRunning = true;
			diodeRun.State = true;
		}
		public void StopInvoked()
		{
			_info.IsRunning = false;
			diodeRun.State = false;
		}

		/// <summary>
		/// Channel is 0..3. The value is the last one StateUpdate stored.
		/// </summary>
		public static double Average( int channel )
		{
			return _instance._info.Channels[channel].Average;
		}
		public static double LastValue( int channel )
		{
			return _instance._info.Channels[channel].LastValue;
		}

		/// <summary>
		/// Off the UI thread the call is queued with BeginInvoke, so it returns before the state
		/// changes. The same holds for Stop.
		/// </summary>
		public static void Start()
		{
			if( _instance.InvokeRequired )
				_instance.BeginInvoke( (MethodInvoker)delegate
				{
					_instance.StartInvoked();
				} );
			else
				_instance.StartInvoked();
		}
		public static void Stop()
		{
			if( _instance.InvokeRequired )
				_instance.BeginInvoke( (MethodInvoker)delegate
				{
					_instance.StopInvoked();
				} );
			else
				_instance.StopInvoked();
		}

		#endregion

		#region Profile

		/// <summary>
		/// Writes default colors into the profile state only for existing channels, and never
		/// touches the form. Color5 keeps its value.
		/// </summary>
		public static void InitColors()
		{
			if( Channel.Instance.IsChannel(0) ) Profile.Instance.ChildBaseLineOldState.Color1 = Channel.Instance.DefaultColor(0).ToArgb();
			if( Channel.Instance.IsChannel(1) ) Profile.Instance.ChildBaseLineOldState.Color2 = Channel.Instance.DefaultColor(1).ToArgb();
			if( Channel.Instance.IsChannel(2) ) Profile.Instance.ChildBaseLineOldState.Color3 = Channel.Instance.DefaultColor(2).ToArgb();
			if( Channel.Instance.IsChannel(3) ) Profile.Instance.ChildBaseLineOldState.Color4 = Channel.Instance.DefaultColor(3).ToArgb();
		}

		/// <summary>
		/// Copies the ChildGraph colors into this form's state, its pickers and its graph.
		/// </summary>
		public static void ColorSync()
		{
			_instance._state.Color1 = Profile.Instance.ChildGraphState.Color1;
			_instance._state.Color2 = Profile.Instance.ChildGraphState.Color2;
			_instance._state.Color3 = Profile.Instance.ChildGraphState.Color3;
			_instance._state.Color4 = Profile.Instance.ChildGraphState.Color4;
			_instance._state.Color5 = Profile.Instance.ChildGraphState.Color5;
			_instance.holor1.BackColor = System.Drawing.Color.FromArgb( Profile.Instance.ChildGraphState.Color1 );
			_instance.graph.Color1 = System.Drawing.Color.FromArgb( Profile.Instance.ChildGraphState.Color1 );
			_instance.holor2.BackColor = System.Drawing.Color.FromArgb( Profile.Instance.ChildGraphState.Color2 );
			_instance.graph.Color2 = System.Drawing.Color.FromArgb( Profile.Instance.ChildGraphState.Color2 );
			_instance.holor3.BackColor = System.Drawing.Color.FromArgb( Profile.Instance.ChildGraphState.Color3 );
			_instance.graph.Color3 = System.Drawing.Color.FromArgb( Profile.Instance.ChildGraphState.Color3 );
			_instance.holor4.BackColor = System.Drawing.Color.FromArgb( Profile.Instance.ChildGraphState.Color4 );
			_instance.graph.Color4 = System.Drawing.Color.FromArgb( Profile.Instance.ChildGraphState.Color4 );
			_instance.holor5.BackColor = System.Drawing.Color.FromArgb( Profile.Instance.ChildGraphState.Color5 );
			_instance.graph.Color5 = System.Drawing.Color.FromArgb( Profile.Instance.ChildGraphState.Color5 );
		}

		#endregion

		#region GUI Events

		private void hider1_IsReducedChanged( object sender, EventArgs e )
		{
			_state.Reduced1 = hider1.IsReduced;
		}
		private void hider2_IsReducedChanged( object sender, EventArgs e )
		{
			_state.Reduced2 = hider2.IsReduced;
		}

		/// <summary>
		/// The id is looked up in Lngo; the text goes to the status bar and becomes the sender's
		/// tooltip.
		/// </summary>
		private void hutton_HelpEvent( object sender, string id )
		{
			string s = Lngo.Txt( id );
			FormMain.Status = s;
			toolTip.SetToolTip( sender as System.Windows.Forms.Control, s );
		}

		#endregion

		#region Config Events

		/// <summary>
		/// Buffers are reset only when one of the four window parameters changes, so other config
		/// edits keep the collected data.
		/// </summary>
		private void ConfigBase_ConfigChanged()
		{
			int time = Devices.Current.GetConfig().BaseLineTime;
			int deviation = Devices.Current.GetConfig().BaseLineOldDeviation;
			int fastjump = Devices.Current.GetConfig().BaseLineFastJump;
			int step = Devices.Current.GetConfig().BaseLineStep;

			if( time != _info.Time || deviation != _info.Deviation || fastjump != _info.FastJump || step != _info.Step )
			{
				_info.Time = time;
				_info.Deviation = deviation;
				_info.FastJump = fastjump;
				_info.Step = step;
				Reset();
			}

			// Enabled is updated only for existing channels.
			if( _info.Channels[0].Exist ) _info.Channels[0].Enabled = Devices.Current.GetConfig().Channel1;
			if( _info.Channels[1].Exist ) _info.Channels[1].Enabled = Devices.Current.GetConfig().Channel2;
			if( _info.Channels[2].Exist ) _info.Channels[2].Enabled = Devices.Current.GetConfig().Channel3;
			if( _info.Channels[3].Exist ) _info.Channels[3].Enabled = Devices.Current.GetConfig().Channel4;

			Redraw();
		}

		#endregion

		#region GUI Events

		private void checkBoxAutoZoom_CheckedChanged( object sender, EventArgs e )
		{
			// Takes effect at the next Redraw.
			_state.Zoom = checkBoxAutoZoom.Checked;
		}
		private void checkBox1_CheckedChanged( object sender, EventArgs e )
		{
			_state.Graph1 = checkBox1.Checked;
			_info.Channels[0].Visible = checkBox1.Checked;
			Redraw();
		}
		private void checkBox2_CheckedChanged( object sender, EventArgs e )
		{
			_state.Graph2 = checkBox2.Checked;
			_info.Channels[1].Visible = checkBox2.Checked;
			Redraw();
		}
		private void checkBox3_CheckedChanged( object sender, EventArgs e )
		{
			_state.Graph3 = checkBox3.Checked;
			_info.Channels[2].Visible = checkBox3.Checked;
			Redraw();
		}
		private void checkBox4_CheckedChanged( object sender, EventArgs e )
		{
			_state.Graph4 = checkBox4.Checked;
			_info.Channels[3].Visible = checkBox4.Checked;
			Redraw();
		}
		private void huttonRun_Click( object sender, EventArgs e )
		{
			if( _info.IsRunning )
				Stop();
			else
				Start();
		}

		private void huttonReset_Click( object sender, EventArgs e )
		{
			Reset();
		}

		private void graph_MouseMove( object sender, MouseEventArgs e )
		{
			string s = string.Format( "{0}   {1}", graph.Mouse2PosX( e.X ).ToString( "F3", App.NumberFormat ), graph.Mouse2PosY( e.Y ).ToString( "F3", App.NumberFormat ) );
			// SetToolTip is called only when the text differs, not on every move with the same
			// text.
			if( s != toolTip.GetToolTip( sender as System.Windows.Forms.Control ) )
				toolTip.SetToolTip( sender as System.Windows.Forms.Control, s );
			FormMain.Status = s;
		}

		private void huttonTest_Click( object sender, EventArgs e )
		{
			_info.IsTest = !_info.IsTest;
			diodeFreeze.State = _info.IsTest;
		}

		private void huttonStable_Click( object sender, EventArgs e )
		{
			_info.IsStable = !_info.IsStable;
			diodeStable.State = _info.IsStable;

			_stabilityOverride = true;
		}

		/// <summary>
		/// Shared by all five pickers, so all five colors are rewritten, then ChildGraph is synced.
		/// </summary>
		private void holor_ColorSet()
		{
			_state.Color1 = holor1.BackColor.ToArgb();
			_state.Color2 = holor2.BackColor.ToArgb();
			_state.Color3 = holor3.BackColor.ToArgb();
			_state.Color4 = holor4.BackColor.ToArgb();
			_state.Color5 = holor5.BackColor.ToArgb();
			graph.Color1 = holor1.BackColor;
			graph.Color2 = holor2.BackColor;
			graph.Color3 = holor3.BackColor;
			graph.Color4 = holor4.BackColor;
			graph.Color5 = holor5.BackColor;
			ChildGraph.ColorSync();
		}

		#endregion

		/// <summary>
		/// Clears the buffers and counters of existing channels. Average and LastValue keep their
		/// values until the next sample. The following check then reports unstable for any enabled
		/// channel, unless a manual override is pending.
		/// </summary>
		private void Reset()
		{
			for( int i = 0; i < 4; i++ )
				if( _info.Channels[i].Exist )
				{
					_info.Channels[i].Data = null;
					_info.Channels[i].Stable = 0;
				}
			
			CheckStability();
		}
	}
}
