using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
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
            Channel = (T)new CanalComunicacion(factory.CreateChannel()).GetTransparentProxy();
        }

        public T Channel { get; private set; }
    }

    /// <summary>
    /// Hands each call on to the channel. Mono raises a lost connection as an IOException, or as a TimeoutException
    /// before the call's time has run out; both are reported as the CommunicationException that WCF gives for it.
    /// </summary>
    internal class CanalComunicacion : RealProxy, IRemotingTypeInfo
    {
        private readonly object canal;

        public CanalComunicacion(object canal) : base(typeof(MarshalByRefObject))
        {
            this.canal = canal;
        }

        public string TypeName { get; set; }

        public bool CanCastTo(Type fromType, object o)
        {
            return fromType.IsInstanceOfType(canal);
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage llamada = (IMethodCallMessage)msg;
            object[] argumentos = llamada.Args;
            DateTime inicio = DateTime.Now;
            try
            {
                object retorno = llamada.MethodBase.Invoke(canal, argumentos);
                return new ReturnMessage(retorno, argumentos, argumentos.Length, llamada.LogicalCallContext, llamada);
            }
            catch (TargetInvocationException ex)
            {
                Exception error = ex.InnerException;
                if (error is IOException || (error is TimeoutException && DateTime.Now - inicio < ((IContextChannel)canal).OperationTimeout))
                {
                    error = new CommunicationException(error.Message, error);
                }
                return new ReturnMessage(error, llamada);
            }
        }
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
