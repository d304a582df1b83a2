using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        private T g_channel;

        public ServiceWrapper(string direccion, string servicio)
        {
            NetTcpBinding pBinding = new NetTcpBinding(SecurityMode.Transport);
            EndpointAddress pAddress = new EndpointAddress("net.tcp://" + direccion + "/" + servicio);
            g_channel = new ChannelFactory<T>(pBinding, pAddress).CreateChannel();
        }

        public T Channel
        {
            get { return g_channel; }
        }
    }
}
