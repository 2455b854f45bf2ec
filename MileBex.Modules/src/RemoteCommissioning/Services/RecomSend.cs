/*
 * Runs one remote-commissioning command at a time on a BackgroundWorker. Exectue stores the
 * command name, target info, service and device ID in fields, marks the target BUSY and starts the
 * worker, whose DoWork builds the request and writes it through the remote management service.
 * Replies arrive as aggregator events on the UI thread, where DolphinEventReceived filters them by
 * source ID and the current responseChecker and sets isReceived. The worker polls that flag with a
 * 1.5 second limit, and the completion handler turns ReceivedAnswear into an OK or TIMEOUT status.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using MileBex.Modules.Kernel.Events;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Modules.Kernel.Services;
using MileBex.Modules.RemoteCommissioning.Models;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using MileBex.Customization;
namespace MileBex.Modules.RemoteCommissioning.Services {
	/// <summary>
	/// Predicate applied to each incoming ReCOM message; returning true marks the awaited reply as
	/// received.
	/// </summary>
	delegate bool CheckResponse(RemanMessage rm);
    
	class RecomSend {
		private BackgroundWorker _backgroundWorker = new BackgroundWorker();
		private readonly IEventAggregator eventAggregator;
		/// <summary>
		/// Starts as a checker that accepts nothing, so events arriving between commands never set
		/// isReceived; DoWork restores it after every command.
		/// </summary>
		CheckResponse responseChecker = new CheckResponse((x) => { return false; });
		private readonly RecomService recomService;
		/// <summary>
		/// Set by the worker when the command's reply or acknowledgement arrived in time; read by
		/// the completion handler to choose OK or TIMEOUT.
		/// </summary>
		private bool ReceivedAnswear;
		private RecomInfo selectedRecomInfo;
		private string cmd;
		private IRemoteManagementService remanService;
		/// <summary>
		/// Device ID passed with the current command; also the only source ID DolphinEventReceived
		/// accepts.
		/// </summary>
		private uint iid;
		/// <summary>
		/// Written on the UI thread by DolphinEventReceived and polled by the worker thread in
		/// WaitForTimeOut.
		/// </summary>
		private bool isReceived;
		public RecomSend(IEventAggregator eventAggregator)
		{
			_backgroundWorker.DoWork += new DoWorkEventHandler(_backgroundWorker_DoWork);
			_backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_backgroundWorker_Finished);
			// Replies are delivered on the UI thread; the last argument keeps a strong reference,
			// so this handler stays subscribed for the life of the aggregator.
			eventAggregator.GetEvent<DolphinEventReceivedEvent>().Subscribe(DolphinEventReceived, ThreadOption.UIThread, true);
			isReceived = false;
			recomService = new RecomService();
		}
        
		/// <summary>
		/// Returns without queuing when a command is still running, so a second call during the
		/// wait of up to about 1.5 seconds is dropped. A null selectedRecomInfo is allowed only for
		/// getMetadata and getProductId; for other commands DoWork sends nothing and no status is
		/// updated.
		/// </summary>
		public void Exectue(RecomInfo selectedRecomInfo, string cmd,IRemoteManagementService remanService,uint iid)
		{
			if (_backgroundWorker.IsBusy)
				return;
			this.cmd = cmd;
			this.remanService = remanService;
			this.selectedRecomInfo = selectedRecomInfo;
			if(selectedRecomInfo != null)
				this.selectedRecomInfo.Status = RecomStatus.BUSY;
			this.iid = iid;
			_backgroundWorker.RunWorkerAsync();
		}
        
		void _backgroundWorker_Finished(object sender, RunWorkerCompletedEventArgs e)
		{
			if(selectedRecomInfo == null)
				return;
			if( ReceivedAnswear)
				selectedRecomInfo.Status = RecomStatus.OK;
            
			else
				selectedRecomInfo.Status = RecomStatus.TIMEOUT;
			
            
		}
        
		void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			// Both flags are reset per run so a reply left over from the previous command cannot
			// count for this one.
			ReceivedAnswear = false;
			isReceived = false;
			// Every other command reads lists or settings from selectedRecomInfo, so without it
			// nothing is sent.
			if (cmd != "getMetadata" && cmd != "getProductId" && selectedRecomInfo == null)
				return;
			switch (cmd)
			{
				case "getMetadata":
					remanService.Write(new RemanMessage(
							(uint)RecomFunctionCode.GET_METADATA,
							0x00, (byte)0x00, iid));
					// WaitForTimeOut returns true on timeout, so the negation sets ReceivedAnswear
					// only when a matching reply arrived in time.
					responseChecker = new CheckResponse((x) => {return x.FunctionCode == (uint)RecomFunctionCode.GET_METADATA_RESPONSE; });
					if (!WaitForTimeOut())
						ReceivedAnswear = true;
					break;
				case "getProductId":
					// PRODUCT_ID_REQ request contain no data fields and need to be sent with source ID: 0xFFFFFFFF
					remanService.Write(new RemanMessage(
							(uint)RecomFunctionCode.GET_PRODUCT_ID,
							0x00, (byte)0x00,uint.MaxValue));
					responseChecker = new CheckResponse((x) => { return x.FunctionCode == (uint)RecomFunctionCode.GET_PRODUCT_ID_RESPONSE; }); 
					if (!WaitForTimeOut())
						ReceivedAnswear = true;
					break;
				case "getInboundTable":
					GetTable(RecomDirection.INBOUND);
					break;
				case "getOutboundTable":
					GetTable(RecomDirection.OUTBOUND);
					break;
				case "getAllInboundTable":
					remanService.Write(new RemanMessage(
							(uint)RecomFunctionCode.GET_TABLE,
							(selectedRecomInfo.LtListIn.Count - 1) & 0xFF,
							3, iid));
					responseChecker = new CheckResponse((x) => { return x.FunctionCode == (uint)RecomFunctionCode.GET_TABLE_RESPONSE; }); 
					if (!WaitForTimeOut())
						ReceivedAnswear = true;
					break;
				case "getAllOutboundTable":
					// Payload is direction, first index 0 and last index Count - 1; with 4
					// outbound entries it is 0x80, 0x00, 0x03.
					byte[] data = new byte[3];
					data[0] = (byte)RecomDirection.OUTBOUND;
					data[1] = 0x00;
					data[2] = (byte)(selectedRecomInfo.LtListOut.Count - 1);
					remanService.Write(new RemanMessage(
							(uint)RecomFunctionCode.GET_TABLE,
							data, iid));
					responseChecker = new CheckResponse((x) => { return x.FunctionCode == (uint)RecomFunctionCode.GET_TABLE_RESPONSE; }); 
					if (!WaitForTimeOut())
						ReceivedAnswear = true;
					break;
				case "setOutboundTable":
					remanService.Write(ReComHelper.SetTable((int)RecomDirection.OUTBOUND, selectedRecomInfo.LtListOut, iid));
					if (WaitForAck(iid))
						ReceivedAnswear = true;
					break;
				case "setInboundTable":
					remanService.Write(ReComHelper.SetTable((int)RecomDirection.INBOUND, selectedRecomInfo.LtListIn, iid));
					if (WaitForAck(iid))
						ReceivedAnswear = true;
					break;
				case "setAllInboundTable":
					remanService.Write(ReComHelper.SetAllTable((int)RecomDirection.INBOUND, selectedRecomInfo.LtListIn, iid));
					if (WaitForAck(iid))
						ReceivedAnswear = true;
					break;
				case "setAllOutboundTable":
					remanService.Write(ReComHelper.SetAllTable((int)RecomDirection.OUTBOUND, selectedRecomInfo.LtListOut, iid));
					if (WaitForAck(iid))
						ReceivedAnswear = true;
					break;
				case "getGPInboundTable":
					// Payload is the direction byte followed by the selected link table index
					// whose GP data is requested.
					byte[] gpInTableData = new byte[2];
					gpInTableData[0] = (int)RecomDirection.INBOUND;
					gpInTableData[1] = (byte)selectedRecomInfo.SelectedIndexIn;
					remanService.Write(new RemanMessage(
						(uint)RecomFunctionCode.GET_GP_TABLE,
						gpInTableData, iid
						));
					responseChecker = new CheckResponse((x) => { return x.FunctionCode == (uint)RecomFunctionCode.GET_GP_TABLE_RESPONSE; }); 
					if (!WaitForTimeOut())
						ReceivedAnswear = true;
					break;
				case "getGPOutboundTable":
					byte[] gpOutTableData = new byte[2];
					gpOutTableData[0] = (int)RecomDirection.OUTBOUND;
					gpOutTableData[1] = (byte)selectedRecomInfo.SelectedIndexOut;
					remanService.Write(new RemanMessage(
						(uint)RecomFunctionCode.GET_GP_TABLE,
						gpOutTableData, iid
						));
					responseChecker = new CheckResponse((x) => { return x.FunctionCode == (uint)RecomFunctionCode.GET_GP_TABLE_RESPONSE; }); 
					if (!WaitForTimeOut())
						ReceivedAnswear = true;
					break;
				case "setGPInboundTable":
					SetGP(RecomDirection.INBOUND);
					break;
				case "setGPOutboundTable":
					SetGP(RecomDirection.OUTBOUND);
					break;
				case "inboundTeachinReq":
					byte[] tempData = new byte[2];
					// The learn mode keeps only its two low bits and moves them to the top of the
					// first byte; mode 2 becomes 0x80.
					tempData[0] = (byte)((selectedRecomInfo.DeviceLearnMode & 0x03) << 6);
					tempData[1] = (byte)selectedRecomInfo.InboundTeachinChannel;
					remanService.Write(new RemanMessage(
						(uint)RecomFunctionCode.SET_LEARN_MODE,
						tempData, iid
						));
					if (WaitForAck(iid))
						ReceivedAnswear = true;
					break;
				case "outboundTeachinReq":
					remanService.Write(new RemanMessage(
						(uint)RecomFunctionCode.TRIG_OUTBOUND_TEACH_REQ,
						(int)selectedRecomInfo.OutboundTeachinChannel,
						1, iid
						));
					if (WaitForAck(iid))
						ReceivedAnswear = true;
					break;
				case "getDeviceConfig":
					GetDeviceConfig();
					break;
				case "setDeviceConfig":
					SetDeviceConfig();
					break;
				case "getInLinkConfig":
					GetInLinkConfig();
					break;
				case "setInLinkConfig":
					SetLinkedConfig(RecomDirection.INBOUND);
					break;
				case "getOutLinkConfig":
					GetOutLinkConfig();
					break;
				case "setOutLinkConfig":
					SetLinkedConfig(RecomDirection.OUTBOUND);
					break;
				case "applyChanges":
					remanService.Write(new RemanMessage(
						(uint)RecomFunctionCode.APPLY_CHANGES,
						0xC0,
						1, iid
						));
					if (WaitForAck(iid))
						ReceivedAnswear = true;
					break;
            
			}
			// Restores the accept-nothing checker so replies arriving after this command do not
			// set isReceived.
			responseChecker = new CheckResponse((x) => { return false; });
		}
		/// <summary>
		/// Polls isReceived every 100 ms and returns true once more than 1500 ms have passed
		/// without it, false as soon as it is set. It does not clear the flag; callers that wait
		/// more than once, such as GetTable and WaitForAck, reset it themselves.
		/// </summary>
		private bool WaitForTimeOut()
		{
			DateTime timeout = DateTime.Now;
			while(!isReceived)
			{
				Thread.Sleep(100);
				if(DateTime.Now.Subtract(timeout).TotalMilliseconds > 1500)
					return true;  // Timeout during wait
			}
			return false; // Answear received
		}
		private void GetDeviceConfig()
		{
			byte[] data = new byte[5];
            
			// Start and end parameter indices go out as 16-bit big-endian values and the length as
			// one byte; a start index of 0x0102 becomes 0x01, 0x02.
			data[0] = (byte)((selectedRecomInfo.RemoteDevConfigStartIndex >> 8) & 0xFF);
			data[1] = (byte)(selectedRecomInfo.RemoteDevConfigStartIndex & 0xFF);
			data[2] = (byte)((selectedRecomInfo.RemoteDevConfigEndIndex >> 8) & 0xFF);
			data[3] = (byte)(selectedRecomInfo.RemoteDevConfigEndIndex & 0xFF);
			data[4] = (byte)selectedRecomInfo.RemoteDevConfigLength;
            
			remanService.Write(new RemanMessage(
				(uint)RecomFunctionCode.GET_DEVICE_CONFIG,
				data, iid
				));
			responseChecker = new CheckResponse((x) => { return x.FunctionCode == (uint)RecomFunctionCode.GET_DEVICE_CONFIG_RESPONSE; });
			if (!WaitForTimeOut())
				ReceivedAnswear = true;
		}
		private void GetInLinkConfig()
		{
			// Payload: direction, selected inbound entry index, big-endian start and end indices
			// of the linked parameters, then the length byte.
			byte[] data = new byte[7];
            
			data[0] = (int)RecomDirection.INBOUND;
			data[1] = (byte)selectedRecomInfo.SelectedIndexIn;
			data[2] = (byte)((selectedRecomInfo.LinkedIn.StartIndex >> 8) & 0xFF);
			data[3] = (byte)(selectedRecomInfo.LinkedIn.StartIndex & 0xFF);
			data[4] = (byte)((selectedRecomInfo.LinkedIn.EndIndex >> 8) & 0xFF);
			data[5] = (byte)(selectedRecomInfo.LinkedIn.EndIndex & 0xFF);
			data[6] = (byte)selectedRecomInfo.LinkedIn.Length;
            
			remanService.Write(new RemanMessage(
				(uint)RecomFunctionCode.GET_LINK_BASED_CONFIG,
				data, iid
				));

			responseChecker = new CheckResponse((x) => { return x.FunctionCode == (uint)RecomFunctionCode.GET_LINK_BASED_CONFIG_RESPONSE; });
			if (!WaitForTimeOut())
				ReceivedAnswear = true;
		}
		private void GetOutLinkConfig()
		{
			// Same seven-byte layout as GetInLinkConfig, taken from the outbound direction,
			// selected outbound index and LinkedOut range.
			byte[] data = new byte[7];
            
			data[0] = (int)RecomDirection.OUTBOUND;
			data[1] = (byte)selectedRecomInfo.SelectedIndexOut;
			data[2] = (byte)((selectedRecomInfo.LinkedOut.StartIndex >> 8) & 0xFF);
			data[3] = (byte)(selectedRecomInfo.LinkedOut.StartIndex & 0xFF);
			data[4] = (byte)((selectedRecomInfo.LinkedOut.EndIndex >> 8) & 0xFF);
			data[5] = (byte)(selectedRecomInfo.LinkedOut.EndIndex & 0xFF);
			data[6] = (byte)selectedRecomInfo.LinkedOut.Length;
            
			remanService.Write(new RemanMessage(
				(uint)RecomFunctionCode.GET_LINK_BASED_CONFIG,
				data, iid
				));
			responseChecker = new CheckResponse((x) => { return x.FunctionCode == (uint)RecomFunctionCode.GET_LINK_BASED_CONFIG_RESPONSE; });
			if (!WaitForTimeOut())
				ReceivedAnswear = true;
		}
		private void SetDeviceConfig()
		{
			uint length = 0;
			uint pos =0;
			// First pass sums the encoded sizes of the parameters flagged IncludedInTelegram, so
			// the buffer matches exactly what the second pass writes.
			foreach(ConfigParameterItem param in selectedRecomInfo.DeviceDescription.DeviceParameters)
				if(param.Channel.IncludedInTelegram)
					length += ReComHelper.ParameterLength(param.Channel);
			
			
			byte[] data = new byte[length];
            
			foreach(ConfigParameterItem param in selectedRecomInfo.DeviceDescription.DeviceParameters)
			{
				if(param.Channel.IncludedInTelegram)
				{
					// SetConfigParameter writes one parameter at pos and returns the next free
					// position; clearing the flag afterwards means the next call sends only
					// parameters flagged again.
					pos = ReComHelper.SetConfigParameter(param, pos ,data);
					param.Channel.IncludedInTelegram = false;
				}
			}
			remanService.Write(new RemanMessage((uint) RecomFunctionCode.SET_DEVICE_CONFIG, data, iid));

			if (WaitForAck(iid))
				ReceivedAnswear = true;
		}
		private void SetGP(RecomDirection recomDirection)
		{
			LTDetails entry;
			byte selectedIndex;
			if(recomDirection == RecomDirection.INBOUND)
			{
				entry = selectedRecomInfo.SelectedIn;
				selectedIndex = (byte) selectedRecomInfo.SelectedIndexIn;
			}
			else
			{
				entry = selectedRecomInfo.SelectedOut;
				selectedIndex = (byte) selectedRecomInfo.SelectedIndexOut;
			}

			// Without a selected entry or its GP data nothing is sent, ReceivedAnswear stays false
			// and the status becomes TIMEOUT.
			if(entry == null || entry.GpTeachIn == null)
				return;
            
			// Two header bytes, direction and entry index, followed by the stored GP bytes
			// unchanged.
			byte[] data = new byte[entry.GpTeachIn.Length + 0x02];
			data[0] = (byte) recomDirection;
			data[1] = selectedIndex;
			Array.Copy(entry.GpTeachIn,0,data,2,entry.GpTeachIn.Length);
			remanService.Write(new RemanMessage((uint)RecomFunctionCode.SET_GP_TABLE,data,iid));
			if (WaitForAck(iid))
				ReceivedAnswear = true;
		}
		/// <summary>
		/// Reads one entry per request, only for entries with RcChecked set, asking for the range i
		/// to i. The first timeout stops the loop and leaves ReceivedAnswear false even if earlier
		/// entries were answered.
		/// </summary>
		private void GetTable(RecomDirection recomDirection)
		{
			ObservableCollection<LTDetails> receivedLt = null;
			if(recomDirection == RecomDirection.INBOUND)
				receivedLt = selectedRecomInfo.LtListIn;
			else
				receivedLt = selectedRecomInfo.LtListOut;

			CheckResponse localChecker = null;
			for(int i = 0; i < receivedLt.Count; i++)
			{
				byte[] data = new byte[3];

				if(receivedLt[i].RcChecked)
				{
					data[0] = (byte) recomDirection;
					data[1] = (byte) i;
					data[2] = (byte) i;
					remanService.Write(new RemanMessage((uint)RecomFunctionCode.GET_TABLE,data,iid));
                    
					if(localChecker != null)
						responseChecker = localChecker;
					else
						responseChecker = localChecker = new CheckResponse((x) => 
						{ return x.FunctionCode == (uint) RecomFunctionCode.GET_TABLE_RESPONSE && x.Data[0] == (byte) recomDirection; }
					);
					if (WaitForTimeOut())
					{
						ReceivedAnswear = false;
						return;
					}
					ReceivedAnswear = true;
					// Cleared before the next request so the following wait needs a new reply.
					isReceived = false;
				}
            
			}
        
		}
		private void SetLinkedConfig(RecomDirection recomDirection)
		{
			// Length starts at 2 for the direction and entry index header, and pos starts after
			// it.
			uint length = 2;
			uint pos = 0;
			byte recomDir = (byte)recomDirection;
			byte recomIndex = 0;
            
			ObservableCollection<ConfigParameterItem> configList = null;
			switch(recomDirection)
			{
				case RecomDirection.INBOUND:
					configList = selectedRecomInfo.LinkedIn.LinkedParameters;
					recomIndex = (byte) (selectedRecomInfo.SelectedIndexIn & 0xFF);
					break;
				case RecomDirection.OUTBOUND:
					configList = selectedRecomInfo.LinkedOut.LinkedParameters;
					recomIndex = (byte) (selectedRecomInfo.SelectedIndexOut & 0xFF);
					break;
			}
			// An empty or missing linked parameter list sends nothing, leaving ReceivedAnswear
			// false.
			if(configList == null || configList.Count == 0)
				return;
            
			foreach(ConfigParameterItem param in configList)
				if( param.Channel.IncludedInTelegram )
					length += ReComHelper.ParameterLength(param.Channel);
            
            
			byte[] data = new byte[length];
			data[0] = recomDir;
			data[1] =  recomIndex;
			pos = 0x02;
            
			foreach(ConfigParameterItem param in configList)
			{
				if(param.Channel.IncludedInTelegram)
				{
					pos = ReComHelper.SetConfigParameter(param, pos ,data);
					param.Channel.IncludedInTelegram = false;
				}
			}
			remanService.Write(new RemanMessage((uint)RecomFunctionCode.SET_LINK_BASED_CONFIG, data, iid));

			if (WaitForAck(iid))
				ReceivedAnswear = true;
            
		}
        
		/// <summary>
		/// Runs on the UI thread. A message ends the wait only if it is a RemanMessage with a
		/// function code in RecomFunctionCode, comes from the current iid and passes the active
		/// checker.
		/// </summary>
		private void DolphinEventReceived(DolphinEvent ev)
		{
			RemanMessage msg = ev as RemanMessage;
			if (msg == null)
				return;
			if (!recomService.IsRecomMsg(msg))
				return;
			if(msg.SourceID != iid)
				return;
			if (responseChecker(msg))
				isReceived = true;
		}
		/// <summary>
		/// Waits for an ACK from the current device; on success it clears isReceived so a later
		/// wait starts fresh, on timeout it returns false.
		/// </summary>
		private bool WaitForAck(uint iid)
		{
			responseChecker = new CheckResponse((x) => 
			{ 
				return x.FunctionCode == (uint) RecomFunctionCode.ACK; 
			}
			);
			if (WaitForTimeOut())
				return false;
			isReceived = false;
			return true;
		}
        
	}
}
