// Stand-in for the WCF application server behind ServiceReference.IKNmDiafaWCF, which can't be had
// here. It is written from the contract and KNmDiafa's calls: state lives in memory, each answer is
// computed from the call and that state, and there are no business rules and no database.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KNmDiafaBD.ServiceReference;

namespace AppServer
{
    // Mono passes a FaultException's text to the client only with IncludeExceptionDetailInFaults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class StandInServer : IKNmDiafaWCF
    {
        private static IDictionary<string, string> users;
        private static readonly Dictionary<string, List<object[]>> providers = new Dictionary<string, List<object[]>>();
        private static readonly Dictionary<string, object[]> providerParams = new Dictionary<string, object[]>();
        private string user;
        private object company;

        /// <summary>
        /// Usage: AppServer.exe host port user=password [user=password ...]
        /// </summary>
        public static void Main(string[] args)
        {
            ServiceHost host = Start(args[0], args[1], args.Skip(2).Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1]));
            Console.WriteLine("Listening on " + host.Description.Endpoints[0].Address + "; Enter stops");
            // With no console input, run until killed.
            if (Console.ReadLine() == null)
                Thread.Sleep(Timeout.Infinite);
            host.Close();
        }

        /// <summary>
        /// Hosts the service at the address ServiceWrapper builds; users maps user to password.
        /// </summary>
        public static ServiceHost Start(string host, string port, IDictionary<string, string> logins)
        {
            users = logins;
            ServiceHost serviceHost = new ServiceHost(typeof(StandInServer));
            KnownTypesSerializer.Apply(serviceHost.AddServiceEndpoint(typeof(IKNmDiafaWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://" + host + ":" + port + "/" + typeof(IKNmDiafaWCF).Name).Contract);
            serviceHost.Open();
            return serviceHost;
        }

        private void Log(object argument, bool loginRequired = true, [CallerMemberName] string operation = null)
        {
            Console.WriteLine(operation + " " + argument);
            if (loginRequired && user == null)
                throw new FaultException(operation + ": a login is required first");
        }

        private static List<object[]> Rows(string ProviderName)
        {
            if (!providers.TryGetValue(ProviderName, out List<object[]> rows))
                throw new FaultException("Unknown provider " + ProviderName);
            return rows;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Log(ProviderName);
            if (!providers.ContainsKey(ProviderName))
                providers[ProviderName] = new List<object[]>();
            object[] items = (object[])Delta;
            providers[ProviderName].AddRange(items.OfType<object[]>());
            object[] rejected = items.Where(i => !(i is object[])).ToArray();
            ErrorCount = rejected.Length;
            return rejected.Length == 0 ? null : rejected;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Log(ProviderName);
            List<object[]> rows = Rows(ProviderName);
            object[] records = (Count == -1 ? rows : rows.Take(Count)).ToArray<object>();
            RecsOut = records.Length;
            providerParams[ProviderName] = Params;
            return records;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Log(ProviderName);
            return Rows(ProviderName).Where(r => Equals(r.FirstOrDefault(), Data[0])).ToArray<object>();
        }

        public object AS_GetProviderNames()
        {
            Log("");
            return string.Join(";", providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Log(ProviderName);
            Rows(ProviderName);
            return providerParams.TryGetValue(ProviderName, out object[] values) ? values : null;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Log(ProviderName);
            return Rows(ProviderName)[Convert.ToInt32(Row)];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Log(ProviderName);
            Params = Rows(ProviderName).RemoveAll(r => Equals(r.FirstOrDefault(), CommandText));
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string name = pDataIN[0] as string;
            Log(name, false);
            if (string.IsNullOrEmpty(name) || !users.TryGetValue(name, out string password) || !Equals(password, pDataIN[1]))
            {
                pDataOUT = new object[0];
                pStError = "Wrong user or password for '" + name + "'";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Log(pDataIN.Length);
            pDataOUT = new object[] { user, company }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("", false);
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Log(user + " left " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Log(pArrPrograma.Length);
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Log(pDataIN.Length);
            return pDataIN.Count(i => !string.IsNullOrEmpty(i?.ToString()));
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Log(pDataIN[0]);
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string statement = pDataIN[0] as string;
            Log(statement);
            bool empty = string.IsNullOrEmpty(statement);
            pDataOUT = empty ? new object[0] : new object[] { statement, pDataIN.Length - 1 };
            pStError = empty ? "Empty SQL statement" : "";
            return empty ? 1 : 0;
        }
    }
}
