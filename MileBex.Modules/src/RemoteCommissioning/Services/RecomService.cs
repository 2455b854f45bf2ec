/*
 * Defines the ReCOM function codes and direction values, and decodes incoming ReCOM replies into a
 * RecomInfo. ParseRemoteMessage drops null targets, codes outside RecomFunctionCode and messages
 * ReComHelper.IsValidSize rejects, then dispatches on the function code to a decoder that updates
 * the info's tables, GP data, configuration parameters or product ID fields. The metadata reply
 * rebuilds the inbound and outbound entry lists that the table, GP and linked-config decoders
 * index into, so those replies only land on entries it created.
 */
using System;
using System.Collections.ObjectModel;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Modules.RemoteCommissioning.Models;
using System.Linq;
namespace MileBex.Modules.RemoteCommissioning.Services {
	/// <summary>
	/// Each reply shown is its request code plus 0x600, as 0x211 becomes 0x811.
	/// </summary>
	public enum RecomFunctionCode : int {

		// ReCOM requests

		GET_METADATA = 0x210,
		GET_TABLE = 0x211,
		SET_TABLE = 0x212,
		GET_GP_TABLE = 0x213,
		SET_GP_TABLE = 0x214,
		SET_LEARN_MODE = 0x220,
		TRIG_OUTBOUND_TEACH_REQ = 0x221,
		GET_LINK_BASED_CONFIG = 0x232,
		SET_LINK_BASED_CONFIG = 0x233,
		RESET_TO_DEFAULTS = 0x224,
		RADIO_LINK_TEST_CONTROL = 0x225,
		APPLY_CHANGES = 0x226,
		GET_PRODUCT_ID = 0x227,
		GET_DEVICE_CONFIG = 0x230,
		SET_DEVICE_CONFIG = 0x231,
		ACK = 0x240,
		GET_REPEATER_FUNCTIONS = 0x250,
		SET_REPEATER_FUNCTIONS = 0x251,
		SET_REPEATER_FILTER = 0x252,

		// ReCOM answers

		GET_METADATA_RESPONSE = 0x810,
		GET_TABLE_RESPONSE = 0x811,
		GET_GP_TABLE_RESPONSE = 0x813,
		GET_PRODUCT_ID_RESPONSE = 0x827,
		GET_DEVICE_CONFIG_RESPONSE = 0x830,
		GET_LINK_BASED_CONFIG_RESPONSE = 0x832,
		GET_REPEATER_FUNCTIONS_RESPONSE = 0x850,
    
		};
	/// <summary>
	/// Used as the direction byte in payloads; decoders treat bit 0x80 or any nonzero value as
	/// outbound.
	/// </summary>
	public enum RecomDirection {
		INBOUND = 0x00,
		OUTBOUND = 0x80
		}
	class RecomService {
		private void FillTableData(RemanMessage reman, RecomInfo SelectedRecomInfo)
		{
			int id = 0;
			// Bits of Data[0]: 0x40 remote inbound teach-in, 0x80 outbound teach-in, 0x10 inbound
			// table, 0x20 outbound table.
			if(      (reman.Data[0] & 0x40) == 0x40)
				SelectedRecomInfo.RemoteTeachInboundSupported = "Supported";
			else
				SelectedRecomInfo.RemoteTeachInboundSupported = "Not supported";

			if((reman.Data[0] & 0x80) == 0x80)
				SelectedRecomInfo.RemoteTeachOutboundSupported = "Supported";
			else
				SelectedRecomInfo.RemoteTeachOutboundSupported = "Not supported";

			// Both lists are emptied first, so each metadata reply replaces the entries rather
			// than appending.
			if(SelectedRecomInfo.LtListIn.Count > 0)
				SelectedRecomInfo.LtListIn.Clear();
			if(SelectedRecomInfo.LtListOut.Count > 0)
				SelectedRecomInfo.LtListOut.Clear();

			// Example: Data 0x30, 2, 4, 1, 3 gives inbound size 1 with 3 zeroed entries and
			// outbound size 2 with 4 zeroed entries.
			if((reman.Data[0] & 0x10) == 0x10)
			{
				SelectedRecomInfo.InboundSupported = "Supported";
				SelectedRecomInfo.InboundCurrentSize = reman.Data[3];
				for(int i = 0;i < reman.Data[4];i++)
				{
					EEPType eep = new EEPType(0,0,0);
					SelectedRecomInfo.LtListIn.Add(new LTDetails(i,id,eep,0,false));
				}
			}
			else
			{
				SelectedRecomInfo.InboundSupported = "Not supported";
				SelectedRecomInfo.InboundCurrentSize = 0;
			}
			if((reman.Data[0] & 0x20) == 0x20)
			{
				SelectedRecomInfo.OutboundSupported = "Supported";
				SelectedRecomInfo.OutboundCurrentSize = reman.Data[1];
				for(int i = 0;i < reman.Data[2];i++)
				{
					EEPType eep = new EEPType(0,0,0);
					SelectedRecomInfo.LtListOut.Add(new LTDetails(i,id,eep,0,false));
				}
			}
			else
			{
				SelectedRecomInfo.OutboundCurrentSize = 0;
				SelectedRecomInfo.OutboundSupported = "Not supported";
			}



		}


		private void GetLinkedParameters(RemanMessage reman, RecomInfo SelectedRecomInfo)
		{
			// Bit 0x80 of Data[0] selects the outbound list and Data[1] is the entry index; an
			// index beyond the list looks up a zero EEP.
			bool isOutLinkedConfig = (reman.Data[0] & 0x80) == 0x80 ? true : false;
			byte remoteLtIndex = reman.Data[1];
			ObservableCollection<ConfigParameterItem> configList = null;
			if(isOutLinkedConfig)
				configList = SelectedRecomInfo.GetOutLinkedEntry(remoteLtIndex,getOutEEP(remoteLtIndex,SelectedRecomInfo));
			else
				configList = SelectedRecomInfo.GetInLinkedEntry(remoteLtIndex,getInEEP(remoteLtIndex,SelectedRecomInfo));

			if(configList == null)
				return;
                
			// Records start at offset 2: a big-endian 16-bit parameter index, a length byte, then
			// that many value bytes, so each step is 3 plus the length. Example: 0x00, 0x05, 0x01,
			// 0xAA at offset 2 sets parameter 5 and the next record starts at 6; indices with no
			// matching parameter are skipped.
			for(uint i = 0x02;i < (uint) reman.Data.Count() - 1; i +=  3u + reman.Data[i + 2])
			{
				UInt32 index = (UInt32)((reman.Data[i] << 8) + reman.Data[i + 1]);
				foreach(ConfigParameterItem param in configList)
				{
					if(param.Index == index)
					{
						ReComHelper.GetConfigParameter(param,i,reman.Data);
						break;
					}
				}
			}
		}

		private EEPType getOutEEP(byte RemoteLinkTableIndex,RecomInfo SelectedRecomInfo)
		{
			if(SelectedRecomInfo.LtListOut.Count <= RemoteLinkTableIndex)
				 return new EEPType(0x00,0x00,0x00);
			return SelectedRecomInfo.LtListOut[RemoteLinkTableIndex].RcEep;
		}
		private EEPType getInEEP(byte RemoteLinkTableIndex,RecomInfo SelectedRecomInfo)
		{
			if(SelectedRecomInfo.LtListIn.Count <= RemoteLinkTableIndex)
				return new EEPType(0x00,0x00,0x00);
			return SelectedRecomInfo.LtListIn[RemoteLinkTableIndex].RcEep;
		}
		internal void ParseRemoteMessage(RemanMessage reman,RecomInfo SelectedRecomInfo)
		{
			if(SelectedRecomInfo == null || !IsRecomMsg(reman) || !ReComHelper.IsValidSize(reman))
				return;
			
			switch((RecomFunctionCode) reman.FunctionCode)
			{
				case RecomFunctionCode.GET_METADATA_RESPONSE:
					FillTableData(reman,SelectedRecomInfo);
					SelectedRecomInfo.IsEnabled = true;
					break;
				case RecomFunctionCode.GET_TABLE_RESPONSE:
					GetTableResponse(reman, SelectedRecomInfo);
					break;
				case RecomFunctionCode.GET_GP_TABLE_RESPONSE:
					GetGPTable(reman,SelectedRecomInfo);
					break;
				case RecomFunctionCode.GET_DEVICE_CONFIG_RESPONSE:
					// Config replies are ignored until a device description with parameters is
					// loaded.
					if(SelectedRecomInfo.DeviceDescription == null || SelectedRecomInfo.DeviceDescription.DeviceParameters == null)
						 return;
					GetDeviceConfigResponse(reman, SelectedRecomInfo);
					break;
				case RecomFunctionCode.GET_LINK_BASED_CONFIG_RESPONSE:
					GetLinkedParameters(reman, SelectedRecomInfo);
					break;
				case RecomFunctionCode.GET_PRODUCT_ID_RESPONSE:
					// Data[0..1] is the big-endian manufacturer ID and Data[2..5] the big-endian
					// product reference; bytes 0x00, 0x0B give manufacturer 11.
					uint manufacturerId = (uint) (reman.Data[0] & 0xFF) << 8;
					manufacturerId |= (uint) reman.Data[1] & 0xFF;
					uint productReference = (uint) (reman.Data[2] & 0xFF) << 24;
					productReference |= (uint) ( reman.Data[3] & 0xFF) << 16;
					productReference |= (uint) ( reman.Data[4] & 0xFF) << 8;
					productReference |= (uint) reman.Data[5] & 0xFF;
					SelectedRecomInfo.ManufacturerId = manufacturerId;
					SelectedRecomInfo.ProductReference = productReference;
					break;
			}
                
		}

		void GetGPTable(RemanMessage reman, RecomInfo SelectedRecomInfo)
		{
			// Everything after the direction and index bytes is stored as the entry's GP data; a
			// zero direction byte selects the inbound list, any other the outbound, and an index
			// beyond the list is dropped.
			byte[] Gp = new byte[reman.Data.Length - 2];
			Array.Copy(reman.Data, 2 , Gp, 0, reman.Data.Length - 2);
			int index = reman.Data[1];
			if(reman.Data[0] == (byte)RecomDirection.INBOUND && SelectedRecomInfo.LtListIn.Count > index)
				SelectedRecomInfo.LtListIn[index].GpTeachIn= Gp;
			else if(reman.Data[0] != (byte)RecomDirection.INBOUND && SelectedRecomInfo.LtListOut.Count > index)
				SelectedRecomInfo.LtListOut[index].GpTeachIn = Gp;
		}

		private void GetDeviceConfigResponse(RemanMessage reman, RecomInfo SelectedRecomInfo)
		{
			// Same record layout as GetLinkedParameters, but starting at offset 0 and matched
			// against the device description's parameters.
			for(uint i = 0x00;i < (uint) reman.Data.Count() - 1; i +=  3u + reman.Data[i + 2])
			{
				UInt32 index = (UInt32)((reman.Data[i] << 8) + reman.Data[i + 1]);
				foreach(ConfigParameterItem param in SelectedRecomInfo.DeviceDescription.DeviceParameters)
				{
					if(param.Index == index)
					{
						ReComHelper.GetConfigParameter(param,i,reman.Data);
						break;
					}
				}
			}
		}

		private void GetTableResponse(RemanMessage reman, RecomInfo SelectedRecomInfo)
		{

			ObservableCollection<LTDetails> lt = null;
			if (reman.Data[0] == (byte)RecomDirection.INBOUND)
				lt = SelectedRecomInfo.LtListIn;
			else
				lt = SelectedRecomInfo.LtListOut;

			// After the direction byte come 9-byte records: entry index, 4-byte big-endian ID,
			// RORG, FUNC, TYPE and channel. A 19-byte payload gives (19 - 1) / 9 = 2 records at
			// offsets 1 and 10; trailing bytes short of a record are ignored, as are indices past
			// the list.
			for (int i = 0; i < (reman.Data.Count() - 1) / 9; i++ )
			{
				int index = i * 9 + 1;
				if (reman.Data[index] >= lt.Count)
					continue;
				lt[reman.Data[index]].RcId = (reman.Data[i * 9 + 2] << 24) |
											(reman.Data[i * 9 + 3] << 16) |
											(reman.Data[i * 9 + 4] << 8)  |
											(reman.Data[i * 9 + 5]);
				lt[reman.Data[index]].RcEep.Rorg = reman.Data[i * 9 + 6];
				lt[reman.Data[index]].RcEep.Func = reman.Data[i * 9 + 7];
				lt[reman.Data[index]].RcEep.Type = reman.Data[i * 9 + 8];
				lt[reman.Data[index]].RcChannel = reman.Data[i * 9 + 9];
			}
		}
		/// <summary>
		/// True for any request, answer or ACK code in RecomFunctionCode.
		/// </summary>
		internal bool IsRecomMsg(RemanMessage rm) {
			return (Enum.IsDefined(typeof(RecomFunctionCode), (int) rm.FunctionCode));
		}

        
    }
}
