using System.Runtime.InteropServices;
using Quadatix.Interfaces;

namespace Quadatix.Classes
{
    /// <summary>
    /// The card reader of a nozzle, identified by the CPU it hangs on and that CPU's port.
    /// </summary>
    [Guid("6C1F4E0B-93A2-4F0D-8E57-2B9D4C6A1F38")]
    [ClassInterface(ClassInterfaceType.None)]
    public class LeitorDeCartao : ILeitorDeCartao
    {
        public int IDCPU { get; set; }

        public int PortaCPU { get; set; }

        /// <summary>
        /// Fragment nested inside Bico.ToXML.
        /// </summary>
        public string ToXML()
        {
            return string.Format("<LeitorDeCartao><IDCPU>{0}</IDCPU><PortaCPU>{1}</PortaCPU></LeitorDeCartao>", this.IDCPU, this.PortaCPU);
        }
    }
}
