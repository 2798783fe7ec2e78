using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string servicio)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.Transport);
            EndpointAddress direccion = new EndpointAddress("net.tcp://" + servidor + "/" + servicio);
            Channel = new ChannelFactory<T>(binding, direccion).CreateChannel();
        }
    }
}
