/*
 * Watches the device's digital lines on each status update. After idle time it turns gas flow off,
 * it cuts the pump while carrier gas pressure is missing, and it reopens valve and pump once
 * pressure returns. EnableFlow resets the idle count and reopens flow. _noPressure, which
 * AnalysisStart also reads, blocks reopening.
 */
namespace Pelbenor
{
	public partial class CS902 : DeviceBase
	{
		/// <summary>
		/// Single-bit masks: the In names test DigitalInputs and the Out names test DigitalOutputs,
		/// e.g. 32 is bit 5 and 65536 is bit 16.
		/// </summary>
		private const uint _carrierGasIn = 1;
		private const uint _furnacePlatformIn = 32;
		private const uint _loaderMoveIn = 128;
		private const uint _valveOut = 8192;
		private const uint _furnaceOut = 32768;
		private const uint _loaderOut = 65536;
		private const uint _pumpOut = 4194304;

		private void PelbenorCom_StatusUpdatedUnsafe()
		{
			// && stops before the increment, so _flowTime counts only while idle with TimeFlow
			// set; with TimeFlow 30 the post-increment compares the old count, so the first hit is
			// 61 > 60.
			if(!Analysis.IsRunning && _config.TimeFlow > 0 && _flowTime++ > _config.TimeFlow * 2)
			{
				if((PelbenorCom.DigitalOutputs & _valveOut) != 0 || (PelbenorCom.DigitalOutputs & _pumpOut) != 0)
				{
					ChildStatus.AddStatus(Msg.Status.GasSaving, true);
					PelbenorCom.SetOut(0, _valveOut + _pumpOut);
				}
			}
			if((PelbenorCom.DigitalInputs & _carrierGasIn) != 0)
			{
				ChildStatus.AddStatus(Msg.Status.Error.CarrierGasPressure, true);
				// Only the pump bit is passed here, unlike the gas-saving branch, which passes
				// valve and pump together.
				if((PelbenorCom.DigitalOutputs & _valveOut) != 0 || (PelbenorCom.DigitalOutputs & _pumpOut) != 0) PelbenorCom.SetOut(0, _pumpOut);
				_noPressure = true;
			}
			else
			{
				ChildStatus.DeleteStatus(Msg.Status.Error.CarrierGasPressure);
				// _noPressure starts true, so the first update with pressure present also switches
				// valve and pump on.
				if(_noPressure)
				{
					PelbenorCom.SetOut(_valveOut + _pumpOut, 0);
					_noPressure = false;
				}
			}
			Common.BaselineCheck();
		}

		private void PelbenorCom_EEPROMUpdated()
		{
			Common.CheckEEPROM(0, ~_furnaceOut);
		}

		private void EnableFlow()
		{
			if(!ChildLoader.IsFurnaceOff)
			{
				ChildStatus.DeleteStatus(Msg.Status.GasSaving);
				_flowTime = 0;
				// Skipped while pressure is missing; the status handler reopens flow once pressure
				// returns.
				if(!_noPressure &&
					((PelbenorCom.DigitalOutputs & _valveOut) == 0 || (PelbenorCom.DigitalOutputs & _pumpOut) == 0))
					PelbenorCom.SetOut(_valveOut + _pumpOut, 0);
			}
		}
	}
}
