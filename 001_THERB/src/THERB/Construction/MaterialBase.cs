/*
 * Base class for every material kind: each subclass passes its Classification to the constructor,
 * and the inherited properties hold thermal and moisture values, a per-language name table and an
 * optional cavity definition. The thermal and moisture setters are virtual and write protected
 * fields, so subclasses widen or narrow the accepted ranges while sharing storage. Name is
 * computed from MultilingualName and the current Language and cannot be assigned. The Cavity
 * setter reads Classification at call time, and Classification has a public setter, so changing it
 * later changes which cavity assignments are allowed.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using THERB.Interface;
using THERB.Utils;

namespace THERB.Construction
{
    /// <summary>
    /// 室内外の壁・床・天井などの構成材料を管理するための
    /// エンティティ基本クラス。
    /// 
    /// 材料の熱物性に関する情報を保持する。
    /// Guid, Name, Language
    /// 
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(Opaque))]
    [XmlInclude(typeof(Transparency))]
    [XmlInclude(typeof(CavityRegardedAsWall))]
    [XmlInclude(typeof(AirCavity))]
    [XmlInclude(typeof(VentilatedCavity))]
    [XmlInclude(typeof(GlassSealedCavity))]
    [XmlInclude(typeof(Sheet))]
    [XmlInclude(typeof(LowE))]
    [XmlInclude(typeof(WindowShade))]
    [XmlInclude(typeof(VenetianBlind))]
    [XmlInclude(typeof(Others))]
    [JsonDerivedType(typeof(Opaque), "opaque")]
    [JsonDerivedType(typeof(Transparency), "transparency")]
    [JsonDerivedType(typeof(CavityRegardedAsWall), "cavityRegardedAsWall")]
    [JsonDerivedType(typeof(AirCavity), "airCavity")]
    [JsonDerivedType(typeof(VentilatedCavity), "ventilatedCavity")]
    [JsonDerivedType(typeof(GlassSealedCavity), "glassSealedCavity")]
    [JsonDerivedType(typeof(Sheet), "sheet")]
    [JsonDerivedType(typeof(LowE), "lowE")]
    [JsonDerivedType(typeof(WindowShade), "windowShade")]
    [JsonDerivedType(typeof(VenetianBlind), "venetianBlind")]
    [JsonDerivedType(typeof(Others), "others")]
    public abstract class MaterialBase : EntityBase, IInfoProvider
    {
        /// <summary>
        /// Protected so that the subclasses' overridden properties read and write the same values
        /// as the base getters and Info.
        /// </summary>
        protected double conductivity;
        protected double specificHeat;
        protected double specificWeight;
        protected double moistureConductivity;
        protected double moistureCapacity;

        /// <summary>
        /// All five values start at 0, which the base setters for conductivity, specific heat and
        /// specific weight would reject; subclasses that allow zero can keep these defaults.
        /// </summary>
        public MaterialBase(Classification classification)
        {
            Classification=classification;
            conductivity = 0;
            specificHeat = 0;
            specificWeight = 0;
            moistureConductivity = 0;
            moistureCapacity = 0;
        }
        /// <summary>
        /// Check whether the input is valid or not
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public bool IsAlphanumericOrJapanese(string input)
        {
            // Matches one or more characters, each of them an ASCII letter or digit, Hiragana or
            // Katakana (U+3040 to U+30FF), or a CJK Unified Ideograph (U+4E00 to U+9FFF). An empty
            // string, a space or punctuation fails, so "Concrete 1" returns false; a null input
            // makes Regex.IsMatch throw ArgumentNullException.
            return Regex.IsMatch(input, @"^[a-zA-Z0-9\u3040-\u30FF\u4E00-\u9FFF]+$");
        }
        public Classification Classification { get; set; }


        public override string ToString()
        {
            return Name?? "";
        }

        /// <summary>
        /// 使用言語。ISO639-1の2文字コードで指定する。
        /// </summary>
        public string Language
        {
            get { return language; }
            set
            {
                // Empty input and a code that Globalization.IsValidISOLanguageCode rejects both
                // throw ArgumentNullException, and language keeps its previous value.
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException(value.ToString(), "Please specify the language in ISO639-1 two-character code.");
                
                if (!Globalization.IsValidISOLanguageCode(value))
                {
                    throw new ArgumentNullException(value.ToString(), "Please specify the language in ISO639-1 two-character code.");
                }

                language = value;
            }

        }
        /// <summary>
        /// Defaults to English, which Name also falls back to.
        /// </summary>
        private string language = "en";


        /// <summary>
        /// 英語表記の材料名
        /// </summary>
        public string EnglishName
        {
            get
            {
                // Reads the dictionary directly, so with no "en" entry this throws
                // KeyNotFoundException; Info reads this property and fails the same way.
                return MultilingualName["en"];
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException(value.ToString(), "Name must be at least one character.");
                // Adds or overwrites the "en" entry, so setting EnglishName gives Name a fallback
                // for languages with no entry.
                if(MultilingualName.ContainsKey("en"))
                {
                    MultilingualName["en"] = value;
                }
                else 
                {
                    MultilingualName.Add("en", value);
                }
            }
        }


        /// <summary>
        /// 設定された言語によってMultilingualNameを参照して返す。
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public override string Name
        {
            get
            {
                // Lookup order is the current Language, then "en", then the literal "UNKNOWN". For
                // example, with Language "ja" and only {"en": "Concrete"} stored, the result is
                // "Concrete"; with an empty table it is "UNKNOWN".
                string name = "UNKNOWN";

                if (MultilingualName.ContainsKey(Language))
                {
                    name = MultilingualName[Language];
                }
                else if (MultilingualName.ContainsKey("en"))
                {
                    name = MultilingualName["en"];
                }

                return name;
            }
            set
            {
                // Names are changed through MultilingualName or EnglishName; any direct assignment
                // throws, and the property is also excluded from JSON and XML serialization.
                throw new InvalidOperationException("Name property is read-only.");
            }
        }

        /// <summary>
        /// 言語ごとの名前を保存した辞書
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, string> MultilingualName { get; set; } = new Dictionary<string, string>();




        /// <summary>
        /// 熱伝導率
        /// </summary>
        public virtual double Conductivity
        {
            get => conductivity;
            set
            {
                // Base rule: zero and negatives throw. Sheet, LowE, WindowShade and VenetianBlind
                // override this to accept zero.
                if (value > 0)
                {
                    conductivity = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(value.ToString(),
                        $"Conductivity must be greater than 0.");
                }
            }
        }
        /// <summary>
        /// 比熱
        /// </summary>
        public virtual double SpecificHeat
        {
            get=> specificHeat;
            set
            {
                if (value > 0)
                {
                    specificHeat = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(value.ToString(), $"Specific heat must be greater than 0.");
                }
            }
        }
        /// <summary>
        /// 比重
        /// </summary>
        public virtual double SpecificWeight
        {
            get=> specificWeight;
            set
            {
                if (value > 0)
                {
                    specificWeight = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(value.ToString(), $"Specific weight must be greater than 0.");
                }
            }
        }
        /// <summary>
        /// 湿気伝導率
        /// </summary>
        public virtual double MoistureConductivity
        {
            get => moistureConductivity;
            set
            {
                // Moisture values accept zero in the base class; Transparency narrows this to
                // exactly zero.
                if (value >= 0)
                {
                    moistureConductivity = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(value.ToString(), $"Moisture conductivity must be greater than 0 or equal to 0.");
                }
            }
        }
        /// <summary>
        /// 湿気容量
        /// </summary>
        public virtual double MoistureCapacity
        {
            get=> moistureCapacity;
            set
            {
                if (value >= 0)
                {
                    moistureCapacity = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(value.ToString(), $"Moisture capacity must be greater than 0 or equal to 0.");
                }
            }
        }

        /// <summary>
        /// 材料に関する気層定義を参照し直す。
        /// 面を使ってシミュレーションに使用する材料配列を作るときにだけ行う操作
        /// </summary>
        /// <param name="cavity"></param>
        internal void SetCavity(Cavity cavity)
        {
            // Bypasses the classification checks in the Cavity setter, so it can attach a cavity
            // even to an Opaque or Sheet material; being internal, only this assembly can call it.
            this.cavity = cavity;
        }

        /// <summary>
        /// 材料の気層材料の熱特性
        /// </summary>
        /// <exception cref="InvalidOperationException"></exception>
        public virtual Cavity? Cavity
        {
            get { return cavity; }
            set
            {
                // Clearing is allowed for every classification, including those that otherwise
                // refuse a cavity.
                if (value == null)
                {
                    cavity = null;
                    return;
                }
                
                // Transparency, AirCavity, VentilatedCavity, GlassSealedCavity, LowE and Others
                // accept a cavity. Opaque, CavityRegardedAsWall, Sheet, WindowShade and
                // VenetianBlind throw InvalidOperationException, and so does Classification.NULL
                // through the default branch.
                switch (this.Classification)
                {
                    case Classification.Opaque:
                    case Classification.CavityRegardedAsWall:
                        throw new InvalidOperationException(
                            $"Cavity property is read-only.({this.Classification}" +
                            $", {Name})");
                    case Classification.Transparency:
                    case Classification.AirCavity:
                    case Classification.VentilatedCavity:
                    case Classification.GlassSealedCavity:
                    case Classification.LowE:
                        cavity = value;
                        break;
                    case Classification.Sheet:
                    case Classification.WindowShade:
                    case Classification.VenetianBlind:
                        throw new InvalidOperationException(
                            $"Cavity property is read-only.({this.Classification}" +
                            $", {Name})");
                    case Classification.Others:
                        cavity = value;
                        break;
                    default:
                        throw new InvalidOperationException("Cavity property is read-only.");
                }
            }
        }
        private Cavity? cavity;

        /// <summary>
        /// MemberwiseClone is shallow: the clone shares the MultilingualName dictionary and the
        /// Cavity object with the original, while the numeric fields and Classification are copied.
        /// </summary>
        internal MaterialBase Clone() => (MaterialBase)MemberwiseClone();

        /// <summary>
        /// エンティティ情報
        /// </summary>
        /// <returns></returns>
        public string Info()
        {
            // Each property line ends in a newline and shows the value with its unit;
            // Classification appears as both its name and its integer code, for example
            // "Opaque:1".
            string msg = "GUID:           " + Guid + "\n" +
                         "English Name:   " + EnglishName + "\n" +
                         "Name:           " + Name  + "\n" + 
                         "Classification: " + this.Classification + ":" + (int)this.Classification + "\n" +
                         "Conductivity:   " + Conductivity + "\t [W/mK]\n" +
                         "Specific heat:  " + SpecificHeat + "\t [J/kgK]\n" +
                         "Specific weight:" + SpecificWeight + "\t [kg/m3]\n" +
                         "Moisture conductivity:" + MoistureConductivity+ " [kg/m s Pa] or [kg/m2 s Pa]\n" +
                         "Moisture capacity:"+ MoistureCapacity + " [kg/m3(kJ/kg)]\n";
                        
            // The cavity block is added only when a cavity is set, and it ends without a trailing
            // newline.
            if (this.Cavity != null)
            {
                msg += "* Cavity Properties\n" +

                       "Solar absorptance:  " + this.Cavity.SolarAbsorptance + "\n" +
                       "Solar transmittance:" + this.Cavity.SolarTransmittance + "\n" +
                       "Interior emissivity:" + this.Cavity.InteriorEmissivity + "\n" +
                       "Exterior emissivity:" + this.Cavity.ExteriorEmissivity + "\n" +
                       "Interior convective HTC:" + this.Cavity.InteriorConvectiveCofficient + " [W/m2 K]\n" +
                       "Exterior convective HTC:" + this.Cavity.ExteriorConvectiveCofficient + " [W/m2 K]\n" +
                       "Air flow velocity:  " + this.Cavity.AirFlowVelocity + " [m/s]\n" +
                       "Inflow:             " + this.Cavity.Inflow;
            }

            return msg;
        }
    }
}
