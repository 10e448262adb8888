using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a sessionful channel of T to net.tcp://{server}/{service}; server is host:port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string server, string service)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + server + "/" + service));
            TiposConocidosBehavior.Aplicar(factory.Endpoint);
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }

    /// <summary>
    /// Hands each operation's own known types to its serializer, which Mono's formatter leaves out,
    /// so that an object holding an object[] travels as the contract declares.
    /// </summary>
    public class TiposConocidosBehavior : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription operacion;

        public TiposConocidosBehavior(OperationDescription operacion) : base(operacion)
        {
            this.operacion = operacion;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, operacion.KnownTypes);
        }

        /// <summary>
        /// Puts this behavior in place of the default one on every operation of the endpoint's contract.
        /// </summary>
        public static void Aplicar(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription operacion in endpoint.Contract.Operations)
            {
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new TiposConocidosBehavior(operacion));
            }
        }
    }
}
