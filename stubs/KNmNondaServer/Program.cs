// Plain stand-in for the application server, which can't be had here: it hosts the contract in
// src/ServiceReference over the binding ServiceWrapper uses and answers each call from that call's
// own input, with none of the real server's business logic.
// Usage: mono KNmNondaServer.exe PORT USER PASSWORD [DELAY_SECONDS]; with a delay it plays a slow
// server, answering every call but the login that many seconds after it arrives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmNondaBD.ServiceReference;

namespace KNmNondaServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmNondaService : IKNmNondaWCF
    {
        public static string User, Password;
        public static int DelaySeconds;
        static readonly List<string> providers = new List<string>();
        bool loggedIn;

        static string Text(object value)
        {
            if (value == null) return "null";
            if (value is string) return "'" + value + "'";
            var array = value as object[];
            return array == null ? Convert.ToString(value) : "[" + string.Join(",", array.Select(Text)) + "]";
        }

        // Prints the call, refuses it in a session that has not logged in, waits DelaySeconds unless it is
        // the login, and names it in the answer.
        string Call(string operation, params object[] args)
        {
            string call = operation + "(" + string.Join(", ", args.Select(Text)) + ")";
            Console.WriteLine(call);
            if (operation != "ProgramLogin")
            {
                if (!loggedIn) throw new FaultException(operation + " refused: this session has not logged in");
                Thread.Sleep(TimeSpan.FromSeconds(DelaySeconds));
            }
            return call;
        }

        object Provider(string operation, string providerName, params object[] args)
        {
            string call = Call(operation, new object[] { providerName }.Concat(args).ToArray());
            lock (providers) if (!providers.Contains(providerName)) providers.Add(providerName);
            return call;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("ProgramLogin", (object)pDataIN);
            loggedIn = pDataIN != null && pDataIN.Length == 2 && User.Equals(pDataIN[0]) && Password.Equals(pDataIN[1]);
            pDataOUT = loggedIn ? new object[] { User } : new object[0];
            pStError = loggedIn ? "" : "Login refused for user " + Text(pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] : null);
            return loggedIn ? 0 : 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Provider("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            object result = Provider("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            return result;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Provider("AS_DataRequest", ProviderName, (object)Data);
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            lock (providers) return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Provider("AS_GetParams", ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Provider("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Provider("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            KNmNondaService.User = args[1];
            KNmNondaService.Password = args[2];
            if (args.Length > 3) KNmNondaService.DelaySeconds = int.Parse(args[3]);
            var host = new ServiceHost(typeof(KNmNondaService), new Uri("net.tcp://localhost:" + args[0] + "/"));
            host.AddServiceEndpoint(typeof(IKNmNondaWCF), new NetTcpBinding(SecurityMode.None), "");
            host.Open();
            Console.WriteLine("Listening on port " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
