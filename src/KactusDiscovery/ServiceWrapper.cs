using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        private T g_channel;

        public ServiceWrapper(string valueA, string valueB)
        {
            NetTcpBinding pBinding = new NetTcpBinding(SecurityMode.Transport);
            EndpointAddress pAddress = new EndpointAddress("net.tcp://" + valueA + "/" + valueB);
            g_channel = new ChannelFactory<T>(pBinding, pAddress).CreateChannel();
        }

        public T Channel
        {
            get { return g_channel; }
        }
    }
}
