// Does the COM caller's part: logs in through KNmDnprc and asks for the server's date.
// Arguments: ADDRESS SERVICE USER PASSWORD
using System;
using KNmDnprcBD;

namespace Example
{
    public class Program
    {
        public static void Main(string[] args)
        {
            KNmDnprc pServidor = new KNmDnprc();
            pServidor.Set_Appserver(args[0], args[1]);
            object pDataOUT;
            string pStError;
            int pResultado = pServidor.ProgramLogin(new object[] { args[2], args[3] }, out pDataOUT, out pStError);
            Console.WriteLine(pResultado);
            // pDataOUT may come back as an object[], which is printed comma-joined, or as any
            // other value; Convert.ToString turns null into an empty line.
            Console.WriteLine(pDataOUT is object[] ? string.Join(",", (object[])pDataOUT) : Convert.ToString(pDataOUT));
            Console.WriteLine(pStError);
            // Only a result of 0 means the login held.
            if (pResultado == 0)
                Console.WriteLine(pServidor.BuscarFechaServidor());
            pServidor.Dispose();
        }
    }
}
