// Stand-in for the application server behind the library: hosts KSoGalritiaWCF on
// net.tcp://localhost:PORT/KSoGalritiaWCF until its input ends or it is stopped.
using System;
using System.ServiceModel;
using KSoGalritiaBD.ServiceReference;

namespace KSoGalritiaWCF
{
    public static class Program
    {
        public static ServiceHost Abrir(int puerto, Type servicio)
        {
            ServiceHost host = new ServiceHost(servicio);
            host.AddServiceEndpoint(typeof(IKSoGalritiaWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + puerto + "/KSoGalritiaWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = Abrir(int.Parse(args[0]), typeof(KSoGalritiaWCF));
            Console.WriteLine("KSoGalritiaWCF escuchando en el puerto " + args[0]);
            Console.In.ReadToEnd();
            host.Close();
        }
    }
}
