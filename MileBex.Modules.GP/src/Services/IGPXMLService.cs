/*
 * Contract for decoding telegrams, full or selective, into an item tree, and for turning teach-in
 * messages into a node's GPProfile.
 */
using MileBex.Modules.Kernel.Network;
using MileBex.Modules.Kernel.Protocol;

namespace MileBex.Modules.GP.Services
{
    public interface IGPXMLService
    {
        void InterpretData(GPProfile profile, GenericItem genericItem, Telegram t, bool addValues);
        void InterpretSelectiveData(GPProfile profile, GenericItem genericItem, Telegram telegram, bool addValues);
        void InterpretTeachInMsg(byte[] data, NetworkNode node);
    }
}
