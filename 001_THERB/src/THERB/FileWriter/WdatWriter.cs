/*
 * Writes the w.dat construction file from a list of ConstructionBase objects. WriteToFile clones
 * each construction, then writes for each one a serial line, a line of surface absorptances and
 * emissivities, and one row per layer property through AppendLayerProperty. AppendLayerProperty
 * pads every row to 20 ten-character layer columns before its label. Constructions with an air,
 * ventilated or glass-sealed cavity layer add a cavity height line and cavity rows, plus solar
 * rows for windows and for constructions that IsTransparent accepts. The text is built fully
 * before it is written and returned, and any failure is rethrown as a general exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using THERB.Construction;
using THERB.DataSet;
using SystemFile = System.IO.File;

namespace THERB.FileWriter
{
    public class WdatWriter : IWriter
    {
        //Exports (creates) a wdat file using a list of construction data
        //Returns a string used for dev purposes.
        public string WriteToFile(object data, string filePath)
        {

            // Every exception raised inside, including a failed cast of data or one thrown by
            // IsTransparent, is caught below and rethrown as Exception with the original message
            // in its text.
            try
            {

                int ctr = 1;
                StringBuilder sb = new StringBuilder();

                List<ConstructionBase> newdataconstructions = new ();
                // Any type other than List<ConstructionBase> throws InvalidCastException here; a
                // null data gives a null list, and the foreach then throws.
                List<ConstructionBase>? dataconstructions = (List<ConstructionBase>)data;
                foreach (ConstructionBase construction in dataconstructions)
                {
                    // Later steps, including the SetCavity calls and the layer reversal in
                    // IsTransparent, act on these clones.
                    newdataconstructions.Add((ConstructionBase)construction.Clone());
                }


                // This starts at 0 and is raised before use, while ctr starts at 1 and is raised
                // after use, so both give the same number for each construction.
                int uniqueConstructionID = 0;



                foreach (var construction in newdataconstructions)
                {
                    uniqueConstructionID += 1;
                    sb.AppendLine($"{uniqueConstructionID.ToString().PadRight(5, ' ')}serial number");

                    // The data line starts with the counter right-aligned in three characters,
                    // followed by the element number as an integer.
                    string dataline = ctr.ToString().PadLeft(3, ' ') + " " + (int)construction.ElementNumber;
                    ctr += 1;

                    // The four surface values use two decimals in the invariant culture, each
                    // padded to at least four characters.
                    dataline += " " + construction.InsideSolarAbsorptance.ToString("0.00", CultureInfo.InvariantCulture).PadLeft(4, ' ');
                    dataline += " " + construction.OutsideSolarAbsorptance.ToString("0.00", CultureInfo.InvariantCulture).PadLeft(4, ' ');
                    dataline += " " + construction.InsideLongwaveEmissivity.ToString("0.00", CultureInfo.InvariantCulture).PadLeft(4, ' ');
                    dataline += " " + construction.OutsideLongwaveEmissivity.ToString("0.00", CultureInfo.InvariantCulture).PadLeft(4, ' ');
                    // Padding to 208 characters puts the moisture label at a fixed column; a
                    // longer line is left as it is.
                    if (dataline.Length < 208) {
                        dataline = dataline.PadRight(208, ' ');
                    }

                    dataline += ( " moisture transfer coefficient [kg/m2 s Pa]" );
                    sb.AppendLine(dataline);


                    // Classification is written as its integer value; the ! operators only silence
                    // nullable warnings, so a layer without a material still fails here.
                    AppendLayerProperty(sb, construction.Layers, l => ((int)l!.Material!.Classification!).ToString(), "0", "classification(1:opaque, 2:transparency, 3: cavity regarded as wall, 4:air.cav., 5:v.cav., 6:g.cav., 7:sheet, 8:film or low - e, 9:w.shade, 10:venetian blind, 11:others)");
                    AppendLayerProperty(sb, construction.Layers, l => l?.Division.ToString(), "0", "division");
                    AppendLayerProperty(sb, construction.Layers, l => FormattableString.Invariant($"{l?.Thickness:0.000}"), "0.0", "thickness       [m]");
                    AppendLayerProperty(sb, construction.Layers, l => l?.Material?.Conductivity.ToString("0.000", CultureInfo.InvariantCulture), "0.0", "conductivity    [W/m K]");
                    AppendLayerProperty(sb, construction.Layers, l => FormattableString.Invariant($"{l?.Material?.SpecificHeat:0.0}"), "0.0", "specific heat   [J/kg K]");
                    AppendLayerProperty(sb, construction.Layers, l => FormattableString.Invariant($"{l?.Material?.SpecificWeight:0.0}"), "0.0", "specific weight [kg/m3]");

                    bool hasCavity = false;
                    // Only air, ventilated and glass-sealed cavity layers switch on the cavity
                    // section; CavityRegardedAsWall does not.
                    if (construction.Layers.Any(l => l.Material.Classification == Classification.AirCavity || l.Material.Classification == Classification.VentilatedCavity || l.Material.Classification == Classification.GlassSealedCavity))
                    {
                        hasCavity = true;
                    }


                    if (hasCavity)
                    {
                        // The ten-character height field plus 190 spaces makes 200 characters, the
                        // width of a 20-column layer row, so this label lines up with the row
                        // labels.
                        sb.Append(construction.CavityHeight.ToString("0.0", CultureInfo.InvariantCulture).PadLeft(10, ' '));
                        sb.Append(new string(' ', 190));
                        string comment = "cavity height   [m]";
                        sb.Append($"         {comment}");
                        sb.Append("\n");

                        //ensures there is not a null
                        foreach (var layer in construction.Layers){
                            // Layers without cavity data get a default Cavity, because the cavity
                            // selectors below read Cavity without a null check.
                            if (layer.Material.Cavity == null)
                                layer.Material.SetCavity(new THERB.Construction.Cavity());
                        }



                        //Values  AppendLayerProperty need cavity not to be null
                        bool isTransparent = IsTransparent(construction);
                        // Solar rows are written only for a WindowType or a ConstructionType
                        // judged transparent, and then only when it has more than one layer.
                        if (construction is WindowType || (construction is ConstructionType && isTransparent))
                        {

                            if (construction.Layers.Count > 1)
                            {
                                AppendLayerProperty(sb, construction.Layers, l => l?.Material?.Cavity.SolarAbsorptance.ToString("0.000", CultureInfo.InvariantCulture), "0.0", "solar absorptance");
                                AppendLayerProperty(sb, construction.Layers, l => l?.Material?.Cavity.SolarTransmittance.ToString("0.000", CultureInfo.InvariantCulture), "0.0", "solar transmittance");
                            }
                        }
                        // These six rows are written for every construction with a cavity layer,
                        // whatever its type.
                        AppendLayerProperty(sb, construction.Layers, l => l?.Material?.Cavity.InteriorEmissivity.ToString("0.000", CultureInfo.InvariantCulture), "0.0", "interior emissivity of cavity");
                        AppendLayerProperty(sb, construction.Layers, l => l?.Material?.Cavity.ExteriorEmissivity.ToString("0.000", CultureInfo.InvariantCulture), "0.0", "exterior emissivity of cavity");
                        AppendLayerProperty(sb, construction.Layers, l => l?.Material?.Cavity.InteriorConvectiveCofficient.ToString("0.000", CultureInfo.InvariantCulture), "0.0", "interior convective coefficient [W/m2 K]");
                        AppendLayerProperty(sb, construction.Layers, l => l?.Material?.Cavity.ExteriorConvectiveCofficient.ToString("0.000", CultureInfo.InvariantCulture), "0.0", "exterior convective coefficient [W/m2 K]");
                        AppendLayerProperty(sb, construction.Layers, l => l?.Material?.Cavity.AirFlowVelocity.ToString("0.000", CultureInfo.InvariantCulture), "0.0", "air flow velocity [m/s]");
                        AppendLayerProperty(sb, construction.Layers, l => l?.Material?.Cavity.Inflow.ToString(), "0", "inflow from room or outdoor (= 1001 or 1002)");
                    }

                }

                // File.WriteAllText replaces the whole file in UTF-8 without a byte order mark; it
                // runs only after all constructions are formatted, so a failure earlier leaves the
                // file untouched.
                SystemFile.WriteAllText(filePath, sb.ToString());

                return sb.ToString();

            }catch(Exception ex)
            {
                // Only the message text of the caught exception is carried over; the original is
                // not attached as an inner exception.
                throw new Exception("An exception occurred during the process of exporting w.dat.(" + ex.Message + ")");
            }



            // Scans a ConstructionType's layers from the last toward the first and stops at the
            // first opaque or sheet layer. It returns true only if at least one transparent-type
            // layer and one cavity-type layer came before that point. Example: layers opaque, air
            // cavity, glass are read as glass, air cavity, then opaque, which stops the scan, so
            // the result is true. Types other than ConstructionType return false.
            static bool IsTransparent(ConstructionBase construction)
            {
                bool returnvalue = false;

                // only applicable to ConstructionType
                if (construction is ConstructionType)
                {

                    int countcavityclass = 0;
                    int counttransparentclass = 0;


                    // The list is reversed for the scan and reversed again after the loop, so the
                    // order that gets written is unchanged.
                    construction.Layers.Reverse();
                    foreach (var layer in construction.Layers) {

                        //if opaque, no need to transparent
                        if (layer.Material?.Classification == Classification.Opaque) { break; }
                        if (layer.Material?.Classification == Classification.Sheet) { break; }

                        //count  transparency
                        if (layer.Material?.Classification == Classification.Transparency) { counttransparentclass += 1; }

                        // Transparency, venetian blind, low-e and window shade count as
                        // transparent, and the four cavity kinds count as cavity. Any other value,
                        // including a layer with no material, throws ArgumentException.
                        switch (layer.Material?.Classification)
                        {
                            case Classification.Opaque:
                                break;
                            case Classification.Transparency:
                            case Classification.VenetianBlind:
                            case Classification.LowE:
                            case Classification.WindowShade:
                                counttransparentclass += 1; break;
                            case Classification.CavityRegardedAsWall:
                            case Classification.GlassSealedCavity:
                            case Classification.VentilatedCavity:
                            case Classification.AirCavity:
                                countcavityclass += 1; break;
                            case Classification.Sheet:
                                break;
                            case Classification.Others:
                                break;
                            default:

                                throw new ArgumentException($"Unknown material classification: {layer.Material?.Classification}");
                        }
                    }

                    construction.Layers.Reverse();

                    //needs to be one cavity and one transparency
                    if(countcavityclass>0 && counttransparentclass>0) { returnvalue = true; }
                }
                return returnvalue;

            }




        }



        /// <summary>  
        /// Helper method to append a layer property to the StringBuilder.  
        /// </summary>  
        /// <param name="sb">The StringBuilder to append the property to.</param>  
        /// <param name="layers">The enumeration of layers.</param>  
        /// <param name="propertySelector">Function to get the property value from a layer.</param>  
        /// <param name="comment">Comment to append to the output.</param>  
        private void AppendLayerProperty(StringBuilder sb, IEnumerable<Layer> layers, Func<Layer?, string?> propertySelector,string padval, string comment)
        {
            string result = "";

            foreach (var layer in layers)
            {
                // Each layer adds a space plus its value right-aligned in nine characters, ten
                // characters in all.
                result = result + " " + propertySelector(layer)?.PadLeft(9, ' ');
            }
            //always 20 layers
            if(layers.Count() < 20)
            {
                for (int i = layers.Count() + 1; i <= 20; i++)
                {
                    result = result + padval.PadLeft(10, ' ');
                }
            }
            sb.Append(result);
            sb.Append($"         {comment}");
            sb.Append("\n");
        }


    }



       
}
