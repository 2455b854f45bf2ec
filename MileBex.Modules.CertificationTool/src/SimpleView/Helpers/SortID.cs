/*
 * Orders NetworkNode objects by ascending ID; non-nodes or one instance compare equal, but
 * distinct nodes with equal ID return -1, never 0.
 */
using MileBex.Modules.Kernel.Network;
using System.Collections;
using System.Collections.Generic;

namespace MileBex.Modules.CertificationTool.SimpleView.Helpers
{
    public class SortID : IComparer
    {
        public int Compare(object x, object y)
        {
            NetworkNode n1 = x as NetworkNode;
            NetworkNode n2 = y as NetworkNode;

            if (n1 == null || n2 == null || n1 == n2)
                return 0;

            return n1.ID > n2.ID ? 1 : -1;
        }
    }
}
