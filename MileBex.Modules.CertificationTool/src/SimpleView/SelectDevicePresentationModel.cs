/*
 * Backs a device-picking window in which the user adds devices by hexadecimal ID, sorts the list
 * by device ID or dBm, and chooses one node. The constructor routes each button command to Add,
 * Sort, Select or CancelSelction. The window itself is passed as the command parameter so that
 * Select and Cancel can close it. A successful Select copies the chosen node into the static Node
 * and sets the static LoadingStatus, so both are shared by every instance and remain after the
 * window closes. Sort and ReverseNetworKNodes share the reverse flag, so repeated sorts alternate
 * direction.
 */
using MileBex.Infrastructure.ViewModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MileBex.Modules.Kernel.Network;
using Microsoft.Practices.Composite.Presentation.Commands;
using System.Windows.Input;
using MileBex.Modules.Kernel.Services;
using MileBex.Modules.CertificationTool.SimpleView.Helpers;


namespace MileBex.Modules.CertificationTool.SimpleView
{
    public class SelectDevicePresentationModel : BaseViewModel
    {
         public SelectDevicePresentationModel()
        {
            this.AddDevice = new DelegateCommand<object>(this.Add);
            this.SelectDevice = new DelegateCommand<object>(this.Select);
            this.Cancel = new DelegateCommand<object>(this.CancelSelction);
            this.SortCommand = new DelegateCommand<object>(this.Sort);

            // Resets the shared static flag each time a model is built, so a true value left over
            // from an earlier dialog does not carry over.
            LoadingStatus = false;
        }
        /// <summary>
        /// Bubble sort: each pass swaps neighbours when the comparer returns exactly -1, and the
        /// range shrinks by one after each pass. Any parameter other than "DeviceID" or "dBm"
        /// returns early, leaving both the order and reverse untouched.
        /// </summary>
        private void Sort(object obj)
        {
            string param = obj as string;
            int length = NetworkNodes.Count;
            IComparer sortProcess=null;
            if ("DeviceID" == param)
                sortProcess = new SortID();
            else if ("dBm" == param)
            { 
                sortProcess = new SortDBM();
            }
            else
                return;

            while (length > 0)
            {
                for (int i = 0; i < length - 1; i++)
                {
                    if (sortProcess.Compare(NetworkNodes[i], NetworkNodes[i + 1]) == -1)
                    {
                        var temp = NetworkNodes[i + 1];
                        NetworkNodes[i + 1] = NetworkNodes[i];
                        NetworkNodes[i] = temp;
                    }
                }
                length = length - 1;
            }
            // reverse starts true, so the first sort keeps the bubble order and clears the flag.
            // The next sort reverses that result and sets the flag again, so repeated clicks
            // alternate the direction.
            if(reverse)
            {
                reverse = false;
            }
            else
            {
                length=ReverseNetworKNodes();
            }   

        }
        /// <summary>
        /// Swaps mirrored pairs in place for count / 2 steps; with 5 nodes it swaps positions 0 and
        /// 4, then 1 and 3, and leaves 2 alone. Setting reverse makes the next Sort keep its order.
        /// </summary>
        private int ReverseNetworKNodes()
        {
            int count = NetworkNodes.Count();
            int length = count / 2;
            int i = 0;
            while(length>0)
            {
                var temp = NetworkNodes[i];
                NetworkNodes[i] = NetworkNodes[count - 1 - i];
                NetworkNodes[count - 1 - i] = temp;
                i++;
                length--;
            }
            reverse=true;
            return count;
        }
        public void Add(object obj)
        {
            // On rejection IdDevice is left as entered, so the user can correct it.
            if (IdDevice==0 || IdDevice==0xFFFFFFFF)
            {
                System.Windows.MessageBox.Show("Important Message: Wrong ID\n ID needs to be in Hexadecimal format and it needs to different then 0 and 0xFFFFFFFF", "Important Message");
                return;
            }
            else
            {
                // A duplicate ID is skipped silently, but IdDevice is still cleared below.
                if (!NetworkNodes.Any(p => p.ID == IdDevice))
                     NetworkNodes.Add(new NetworkNode(IdDevice, ""));
                IdDevice =0;            
            }
        }
        private void Select(object obj)
        {
            // The static Node is overwritten before the null check, so a failed selection leaves
            // it null.
            Node = SelectedNode;
            if (Node == null)
            {
                System.Windows.MessageBox.Show("Important Message: Select Device", "Important Message");
                return;
            }
            else
            {
                LoadingStatus = true;
                // The command parameter is expected to be the hosting Window, which is closed only
                // after LoadingStatus is set.
                var window = obj as Window;
                window.Close();
            }
        }

        private static bool _loadingstatus;
        public static bool LoadingStatus  
        {
            get
            {
                return _loadingstatus;
            }
            set
            {
                _loadingstatus = value;
            }
        }
        private void CancelSelction(object obj)
        {
            var window = obj as Window;
            window.Close();
        }

        private uint _iddevice;
        public uint IdDevice
        {
            get { return _iddevice; }
            set
            {
                _iddevice=value;
                OnPropertyChanged("IdDevice");           
               }
        }
        private NetworkNode _selectednode;
        public NetworkNode SelectedNode
        {
            get { return _selectednode; }
            set
            {
                _selectednode = value;
                OnPropertyChanged("SelectedNode");
            }
        }
        public static NetworkNode Node = new NetworkNode(0, "");
        /// <summary>
        /// Has no default value, so it must be assigned before Add or Sort run, since both read it
        /// directly.
        /// </summary>
        private NodesCollection _networkNodes;
        public NodesCollection NetworkNodes
        {
            get { return _networkNodes; }
            set
            {
                _networkNodes=value;
                OnPropertyChanged("NetworkNodes");    
            }
        }

        private bool reverse = true;
        public ICommand AddDevice{get;private set;}
        public ICommand SelectDevice{ get; private set; }
        public ICommand Cancel { get; private set; }
        public ICommand SortCommand { get; private set; }

    }
}
