/*
 * Holds one tank's configuration as a mutable set of properties behind ITank, and turns it into an
 * XML fragment. Most properties read and write a private field directly, while SerialNumber,
 * TabelaArqueamento and ErroLeitura are auto-properties. Only Name changes its input: values
 * longer than 25 characters are cut. ToXML reads the properties in a fixed order and builds a
 * single Tank element string. If it fails, it wraps the error through the Operacao helper.
 * GetTankInclination uses only its arguments and none of the instance state.
 */
using System;
using System.Text;
using Operacoes.Classes;
using Quadatix.Enumeracoes;
using Quadatix.Interfaces;

namespace Quadatix.Classes
{
    public class Tank : ITank
    {
        /// <summary>
        /// Maximum number of characters the Name setter keeps.
        /// </summary>
        private const int NameLenght = 25;
        /// <summary>
        /// Used only by ToXML's catch block to build the error message.
        /// </summary>
        private Operacao operacoes;

        public Tank()
        {
            // Created in the constructor so the catch block in ToXML can use it without a null
            // check.
            this.operacoes = new Operacao();
        }

        #region Atributos
        private int intAddr;
        private bool bEnabled;
        private int intFuelType;
        private int intCapacity;
        /// <summary>
        /// Serialized by ToXML as its integer value, not its name.
        /// </summary>
        private ETankTypes eTankTypes;
        private int intDiameter;
        private int intLength;
        private bool bAferNozzle;
        private int intAferProduct;
        private int intAferWater;
        private int intOffset;
        private int intSensorDistance;
        private float floatDegrees;
        private int intLowLevelAlarm;
        /// <summary>
        /// Backs AlarmeMinimo, which ToXML writes under the BuyoutLevelAlarm tag.
        /// </summary>
        private int intBuyoutLevelAlarm;
        private int intHighLevelAlarm;
        private int intWaterLevelAlarm;
        private string sName;
        #endregion
        #region Propriedades

        public int Addr
        {
            get { return intAddr; }
            set { intAddr = value; }
        }

        public int SerialNumber { get; set; }

        public bool Enabled
        {
            get { return bEnabled; }
            set { bEnabled = value; }
        }

        public int FuelType
        {
            get { return intFuelType; }
            set { intFuelType = value; }
        }

        public int Capacity
        {
            get { return intCapacity; }
            set { intCapacity = value; }
        }

        public ETankTypes TankType
        {
            get { return eTankTypes; }
            set { eTankTypes = value; }
        }

        public int Diameter
        {
            get { return intDiameter; }
            set { intDiameter = value; }
        }

        public int Length
        {
            get { return intLength; }
            set { intLength = value; }
        }

        public bool AferNozzle
        {
            get { return bAferNozzle; }
            set { bAferNozzle = value; }
        }

        public int AferProduct
        {
            get { return intAferProduct; }
            set { intAferProduct = value; }
        }

        public int AferWater
        {
            get { return intAferWater; }
            set { intAferWater = value; }
        }

        /// <summary>
        /// Stored in intOffset and exported under the same name, OffsetZero.
        /// </summary>
        public int OffsetZero
        {
            get { return intOffset; }
            set { intOffset = value; }
        }

        public int SensorDistance
        {
            get { return intSensorDistance; }
            set { intSensorDistance = value; }
        }

        public float Degrees
        {
            get { return floatDegrees; }
            set { floatDegrees = value; }
        }

        /// <summary>
        /// The Portuguese alarm properties map to English XML tags: AlarmeBaixo to LowLevelAlarm,
        /// AlarmeMinimo to BuyoutLevelAlarm, AlarmeAlto to HighLevelAlarm.
        /// </summary>
        public int AlarmeBaixo
        {
            get { return intLowLevelAlarm; }
            set { intLowLevelAlarm = value; }
        }

        public int AlarmeMinimo
        {
            get { return intBuyoutLevelAlarm; }
            set { intBuyoutLevelAlarm = value; }
        }

        public int AlarmeAlto
        {
            get { return intHighLevelAlarm; }
            set { intHighLevelAlarm = value; }
        }

        public int WaterLevelAlarm
        {
            get { return intWaterLevelAlarm; }
            set { intWaterLevelAlarm = value; }
        }

        public string Name
        {
            get
            {
                return sName;
            }
            set
            {
                // A 30-character value keeps only its first 25 characters, and a value of 25
                // characters or fewer is stored as given. A null value throws
                // NullReferenceException here.
                if (value.Length > NameLenght) //Substring, por exceder quantidade de caracteres
                {
                    sName = value.Substring(0, NameLenght);
                }
                else
                    if (value.Length < NameLenght)
                    {
                        sName = value;
                        sName.PadRight(NameLenght - value.Length, '\0');
                    }
                else
                {
                    sName = value;
                }
            }
        }

        /// <summary>
        /// Neither this flag nor ErroLeitura is written by ToXML.
        /// </summary>
        public bool TabelaArqueamento { get; set; }
        public bool ErroLeitura { get; set; }
        #endregion

        /// <summary>
        /// Returns the slope angle in degrees between heights H1 and H2 over TankLenght. Both
        /// branches pass a non-negative rise to Atan2, so a positive length gives 0 to 90. Example:
        /// H1=0, H2=10, TankLenght=10 gives Atan2(10,10)=π/4, which is 45. A zero length with
        /// unequal heights gives 90, and all zeros give 0. All three arguments must use the same
        /// unit.
        /// </summary>
        public double GetTankInclination(double H1, double H2, double TankLenght)
        {
            if (H2 > H1)
            {
                return Math.Abs((Math.Atan2((H2 - H1), TankLenght) * 180 / Math.PI));
            }
            return Math.Abs((Math.Atan2((H1 - H2), TankLenght) * 180 / Math.PI));
        }

        #region ToXML

        /// <summary>
        /// Output has the form &lt;Tank Addr="n"&gt; followed by child elements in fixed order.
        /// Booleans are written as "1" or "0", and there is no XML declaration or root wrapper.
        /// </summary>
        public string ToXML()
        {
            StringBuilder sbTank = new StringBuilder();
            try
            {
                sbTank.AppendFormat("<Tank Addr=\"{0}\">", Addr);
                // Only Name is escaped; every other value written is numeric.
                sbTank.AppendFormat("<Name>{0}</Name>", System.Security.SecurityElement.Escape(Name));
                sbTank.AppendFormat("<SerialNumber>{0}</SerialNumber>", SerialNumber);
                sbTank.AppendFormat("<Enabled>{0}</Enabled>", (Enabled ? "1" : "0"));
                sbTank.AppendFormat("<FuelType>{0}</FuelType>", FuelType);
                sbTank.AppendFormat("<Capacity>{0}</Capacity>", Capacity);
                // Convert.ToInt32 writes the enum's numeric value.
                sbTank.AppendFormat("<TankType>{0}</TankType>", Convert.ToInt32(TankType));
                sbTank.AppendFormat("<Diameter>{0}</Diameter>", Diameter);
                sbTank.AppendFormat("<Length>{0}</Length>", Length);
                // AppendFormat with no format provider uses the current culture, so the decimal
                // separator of Degrees depends on the thread culture.
                sbTank.AppendFormat("<Degrees>{0}</Degrees>", Degrees);
                sbTank.AppendFormat("<AferNozzle>{0}</AferNozzle>", (AferNozzle ? "1" : "0"));
                sbTank.AppendFormat("<AferProduct>{0}</AferProduct>", AferProduct);
                sbTank.AppendFormat("<AferWater>{0}</AferWater>", AferWater);
                sbTank.AppendFormat("<OffsetZero>{0}</OffsetZero>", OffsetZero);
                sbTank.AppendFormat("<SensorDistance>{0}</SensorDistance>", SensorDistance);
                sbTank.AppendFormat("<LowLevelAlarm>{0}</LowLevelAlarm>", AlarmeBaixo);
                sbTank.AppendFormat("<BuyoutLevelAlarm>{0}</BuyoutLevelAlarm>", AlarmeMinimo);
                sbTank.AppendFormat("<HighLevelAlarm>{0}</HighLevelAlarm>", AlarmeAlto);
                sbTank.AppendFormat("<WaterLevelAlarm>{0}</WaterLevelAlarm>", WaterLevelAlarm);
                sbTank.Append("</Tank>");
                return sbTank.ToString();
            }
            catch (Exception ex)
            {
                // Any failure is replaced by a plain Exception whose message is built from the
                // caught exception plus the namespace, type and method name.
                string mensagem = this.operacoes.GetMensagemDeErro(ex, "Erro ao exportar configurações/XML dos Tanques",
                                                              GetType().Namespace, GetType().ToString(),
                                                              "ToXML");
                throw new Exception(mensagem);
            }
        }

        #endregion

    }
}
