/*
 * Reads an audiometer's XML result file into an in-memory model of tone and SISI curves, turns it
 * into a fixed AudioPipeData record and writes that record to a shared named pipe. ProcessData
 * runs the whole sequence: it copies the input file beside the executable, calls ParseXml,
 * converts the result, writes a one-byte packet id and the record's bytes under a lock on the
 * pipe, and then deletes the input file. ParseXml builds a DeviceData; each nested class reads its
 * own XML element and quietly drops points or curves that are incomplete or fail to parse.
 * DeviceData.DeviceDataToAudioData sends each curve to an array of the record, chosen by
 * conduction, test and ear. Each stage logs its errors through Program.WriteError instead of
 * throwing.
 */
using System;
using System.Collections.Generic;

using System.Xml;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Reflection;

namespace QuadeZo
{
    /// <summary>
    /// Holds the pipe that every processed file is written to, so all files handled by one instance
    /// share a single connection and a single lock object.
    /// </summary>
    public class TaltavexXml
    {

        /// <summary>
        /// In-memory form of one exported result file: device name and serial, plus the tone and
        /// SISI curves ParseXml found under the document root.
        /// </summary>
        public class DeviceData
        {
            /// <summary>
            /// Copies one tone curve into a record array that uses two slots per frequency: the
            /// stimulus level goes at the slot AudioPipeData.FreqIndex returns and the masking
            /// level at the slot after it. Slot 0 becomes a flag that is set to 1 once any accepted
            /// point carries a valid masking level; otherwise the method leaves it unchanged.
            /// </summary>
            private void SetResults(Int16[] outdata, ToneCurve indata)
            {
                bool maskingFound = false;
                foreach (TonePoint point in indata.Points)
                {
                    // A frequency the record has no slot for gives -1, and the point is skipped.
                    int index = AudioPipeData.FreqIndex(point.Frequency);
                    if (index != -1 && AudioPipeData.ValidDb(point.StimulusIntensity))
                    {
                        // The cast to Int16 only happens after ValidDb has accepted the level.
                        outdata[index] = (Int16)point.StimulusIntensity;
                        // A point with masking switched on but an invalid masking level still
                        // stores its stimulus level, but it neither fills the masking slot nor
                        // sets the flag.
                        if (point.IsMaskingOn && AudioPipeData.ValidDb(point.MaskingIntensity))
                        {
                            outdata[index + 1] = (Int16)point.MaskingIntensity;
                            maskingFound = true;
                        }
                    }
                }
                if (maskingFound)
                {
                    outdata[0] = 1;
                }
            }
            /// <summary>
            /// Copies one SISI curve into a record array with a pair of slots per frequency: the
            /// test intensity, then the score as a percentage of increments answered. When two
            /// points share a frequency, the later point overwrites the earlier one.
            /// </summary>
            private void SetSisiResults(Int16[] outdata, SISICurve indata)
            {
                foreach (SisiPoint point in indata.Points)
                {
                    int index = AudioPipeData.FreqIndexSisi(point.Frequency);
                    // The NumberOfIncrements > 0 test also stops the percentage division below
                    // from dividing by zero.
                    if (index != -1 && AudioPipeData.ValidDb(point.Intensity) && point.NumberOfIncrements > 0)
                    {
                        outdata[index] = (Int16)point.Intensity;
                        // Integer division truncates the result: 7 answers out of 20 increments
                        // gives 700 / 20 = 35, and 3 out of 7 gives 300 / 7 = 42.
                        Int16 percent = (Int16)(point.NumberOfAnswers * 100 / point.NumberOfIncrements );
                        // A negative answer count is folded back to positive, so -5 out of 20
                        // gives -25, which is stored as 25.
                        if (percent < 0) percent *= -1;
                        // Counts above the number of increments are capped, so 25 out of 20 gives
                        // 125, which is stored as 100.
                        if (percent > 100) percent = 100;

                        outdata[index + 1] = percent;
                    }
                }
            }
            /// <summary>
            /// Builds a fresh AudioPipeData and fills its arrays from the parsed curves. Curves are
            /// handled in list order, so a later curve for the same ear and test overwrites values
            /// an earlier one left at the same frequencies. All string matches ignore case.
            /// </summary>
            public AudioPipeData DeviceDataToAudioData()
            {
                AudioPipeData a = new AudioPipeData();
                foreach (SISICurve curve in SISIData)
                {
                    // A SISI curve without an ID or a Channel element has a null Channel and is
                    // skipped. A channel other than Left or Right is ignored as well.
                    if (curve.Channel != null)
                    {
                        if (String.Compare(curve.Channel, "Left", true) == 0)
                        {
                            SetSisiResults(a.shLeftSISI, curve); 
                        }
                        else if (String.Compare(curve.Channel, "Right", true) == 0)
                        {
                            SetSisiResults(a.shRightSISI, curve); 

                        }
                    } 
                }

                foreach (ToneCurve curve in ToneData)
                {
                    // ConductionTypes and Earside return "" when ID is null. ParseXml only keeps
                    // curves with an ID, but ID.Test or ID.Ear can still be null when those
                    // elements are absent; such a string never matches, so the curve is simply
                    // ignored.
                    if (String.Compare(curve.ConductionTypes, "Air", true) == 0)
                    {
                        if (String.Compare(curve.ID.Test, "Threshold", true) == 0)
                        {
                            if (String.Compare(curve.ID.Ear, "Left", true) == 0)
                            {
                                SetResults(a.shLeftAir, curve);
                            }
                            else if (String.Compare(curve.ID.Ear, "Right", true) == 0)
                            {
                                SetResults(a.shRightAir, curve);
                            }
                        }
                        else if (String.Compare(curve.ID.Test, "MCL", true) == 0)
                        {
                            if (String.Compare(curve.Earside, "Left", true) == 0)
                            {
                                SetResults(a.shLeftMCL, curve);
                            }
                            else if (String.Compare(curve.Earside, "Right", true) == 0)
                            {
                                SetResults(a.shRightMCL, curve);
                            }
                        }
                        else if (String.Compare(curve.ID.Test, "UCL", true) == 0)
                        {
                            if (String.Compare(curve.Earside, "Left", true) == 0)
                            {
                                SetResults(a.shLeftUCL, curve);
                            }
                            else if (String.Compare(curve.Earside, "Right", true) == 0)
                            {
                                SetResults(a.shRightUCL, curve);
                            }
                        }
                    }
                    else if (String.Compare(curve.ConductionTypes, "Bone", true) == 0)
                    {
                        if (String.Compare(curve.ID.Test, "Threshold", true) == 0)
                        {
                            if (String.Compare(curve.Earside, "Left", true) == 0)
                            {
                                SetResults(a.shLeftBone, curve);
                            }
                            else if (String.Compare(curve.Earside, "Right", true) == 0)
                            {
                                SetResults(a.shRightBone, curve);
                            }
                        }
                    }
                }
                return a;
            }

            /// <summary>
            /// Identity of a SISI curve; Channel stays null if the ID element has no Channel child.
            /// </summary>
            public class SISICurveID
            {
                public string Channel;
                public SISICurveID(XmlNode id)
                {
                    if (id != null)
                    {
                        XmlNode channelNode = id.SelectSingleNode("Channel");
                        if (channelNode != null)
                        {
                            Channel = channelNode.InnerText;
                        }
                    }
                }
                public override string ToString()
                {
                    return Channel;
                }
                //<ID>
                //    <Channel>Right</Channel>
                //  </ID>
            }
            /// <summary>
            /// One SISI measurement at a single frequency. Only these five integers are read; the
            /// WasTimedOut element shown in the sample is never read.
            /// </summary>
            public class SisiPoint
            {
                public int Frequency;
                public int Intensity;
                public int ModulationSize;
                public int NumberOfAnswers;
                public int NumberOfIncrements;
                public override string ToString()
                {
                    return Frequency.ToString() + "Hz " + Intensity.ToString() + "dB";
                }
                //                    <Frequency>1000</Frequency>
                //                        <Intensity>20</Intensity>
                //                        <ModulationSize>10</ModulationSize>
                //                        <NumberOfAnswers>0</NumberOfAnswers>
                //                        <NumberOfIncrements>0</NumberOfIncrements>
                //                        <WasTimedOut>false</WasTimedOut>

            }
            /// <summary>
            /// One SISI curve built from its XML element. Its points are kept in document order.
            /// </summary>
            public class SISICurve
            {
                public SISICurveID ID;
                public ChannelData PrimaryChannelData;
                public List<SisiPoint> Points = new List<SisiPoint>();

                public SISICurve(XmlNode sisiCurve)
                {
                    XmlNode idNode = sisiCurve.SelectSingleNode("ID");
                    if (idNode != null)
                    {
                        ID = new SISICurveID(idNode);
                    }
                    XmlNode primaryChannelNode = sisiCurve.SelectSingleNode("PrimaryChannelData");
                    if (primaryChannelNode != null)
                    {
                        PrimaryChannelData = new ChannelData(primaryChannelNode);
                    }
                    XmlNode pointsNode = sisiCurve.SelectSingleNode("Points");
                    if (pointsNode != null)
                    {
                        XmlNodeList pointNodes = pointsNode.SelectNodes("SISIPoint");
                        // A point is kept only if all five child elements are present and every
                        // one parses as an integer. A single missing or non-numeric value drops
                        // the whole point without any message.
                        foreach (XmlNode point in pointNodes)
                        {
                            XmlNode fNode = point.SelectSingleNode("Frequency");
                            XmlNode iNode = point.SelectSingleNode("Intensity");
                            XmlNode msNode = point.SelectSingleNode("ModulationSize");
                            XmlNode naNode = point.SelectSingleNode("NumberOfAnswers");
                            XmlNode niNode = point.SelectSingleNode("NumberOfIncrements");
                            if (fNode != null && iNode != null && msNode != null && naNode != null && niNode != null)
                            {
                                SisiPoint p = new SisiPoint();
                                // The && chain stops at the first parse that fails, and the point
                                // is then discarded, so any fields left half filled are never
                                // used.
                                if( int.TryParse(fNode.InnerText, out p.Frequency) &&
                                    int.TryParse(iNode.InnerText, out p.Intensity) &&
                                    int.TryParse(msNode.InnerText, out p.ModulationSize) &&
                                    int.TryParse(naNode.InnerText, out p.NumberOfAnswers) &&
                                    int.TryParse(niNode.InnerText, out p.NumberOfIncrements))
                                {
                                    Points.Add(p);
                                }
                            }
                        }
                    }
                }
                /// <summary>
                /// Returns null rather than "" when the curve has no ID, which the null check in
                /// DeviceDataToAudioData relies on.
                /// </summary>
                public String Channel
                {
                    get
                    {
                        if (ID == null) return null;
                        return ID.Channel;
                    }
                }

                public override string ToString()
                {
                    String result = "";
                    if (ID != null)
                    {
                        result = ID.Channel + ", ";
                    }
                    result += "Points: " + Points.Count.ToString();
                    return result;
                }
                //                <SISICurve>
                //                    <ID>
                //                        <Channel>Right</Channel>
                //                    </ID>
                //                    <PrimaryChannelData>
                //                        <Output>D30136HDA200/MC1</Output>
                //                        <Stimulus>AC Normal</Stimulus>
                //                        <IsPulsed>false</IsPulsed>
                //                    </PrimaryChannelData>
                //                    <Points>
                //                        <SISIPoint>
                //                            <Frequency>1000</Frequency>
                //                            <Intensity>20</Intensity>
                //                            <ModulationSize>10</ModulationSize>
                //                            <NumberOfAnswers>0</NumberOfAnswers>
                //                            <NumberOfIncrements>0</NumberOfIncrements>
                //                            <WasTimedOut>false</WasTimedOut>
                //                        </SISIPoint>
                //                    </Points>
                //                </SISICurve>
            }
            /// <summary>
            /// Filled from DeviceData/Name and DeviceData/SerialNumber; these stay "" when the
            /// elements are missing.
            /// </summary>
            public string DeviceName = "";
            public string DeviceSerialNumber = "";
            public List<ToneCurve> ToneData = new List<ToneCurve>();
            public List<SISICurve> SISIData = new List<SISICurve>();
            /// <summary>
            /// Identity of a tone curve taken from its ID element. Any missing child leaves the
            /// matching field null.
            /// </summary>
            public class ToneCurveID
            {
                public string Ear;
                public string Test;
                public string Conduction;

                public ToneCurveID(XmlNode id)
                {
                    if (id != null)
                    {
                        XmlNode conductionNode = id.SelectSingleNode("Conduction");
                        XmlNode testNode = id.SelectSingleNode("Test");
                        XmlNode earNode = id.SelectSingleNode("Ear");
                        if (conductionNode != null) 
                        {
                            Conduction = conductionNode.InnerText;
                        }
                        if (testNode != null)
                        {
                            Test = testNode.InnerText;
                        }
                        if (earNode != null)
                        {
                            Ear = earNode.InnerText;
                        }
                    }
                }
                public override string ToString()
                {
                    return Ear + " " + Test + " " + Conduction;
                }
            }

            /// <summary>
            /// Output settings of one channel of a curve. Output and Stimulus start as "" and stay
            /// that way when an element is absent.
            /// </summary>
            public class ChannelData
            {
                public bool IsPulsed;
                public string Output = "";
                public string Stimulus = "";

                //<PrimaryChannelData>
                //        <Output>D30136HDA200/MC1</Output>
                //        <Stimulus>AC Normal</Stimulus>
                //        <IsPulsed>false</IsPulsed>
                //      </PrimaryChannelData>
                //      <SecondaryChannelData>
                //        <Output xsi:nil="true" />
                //        <Stimulus xsi:nil="true" />
                //        <IsPulsed>false</IsPulsed>
                //      </SecondaryChannelData>
                public ChannelData(XmlNode channelNode)
                {
                    if (channelNode != null)
                    {
                        XmlNode outputNode = channelNode.SelectSingleNode("Output");
                        XmlNode stimulusNode = channelNode.SelectSingleNode("Stimulus");
                        XmlNode pulsedNode = channelNode.SelectSingleNode("IsPulsed");
                        if (outputNode != null)
                        {
                            Output = outputNode.InnerText;
                        }
                        if (stimulusNode != null)
                        {
                            Stimulus = stimulusNode.InnerText;
                        }
                        if (pulsedNode != null)
                        {
                            // bool.TryParse writes false to its out value when parsing fails, so
                            // text other than true or false leaves IsPulsed false.
                            bool.TryParse(pulsedNode.InnerText, out IsPulsed);
                        }
                    }
                }

                public override string ToString()
                {
                    return Output + " " + Stimulus; 
                }
            }
            /// <summary>
            /// One tone measurement: stimulus level at a frequency, plus the masking state and
            /// level. Status is kept as raw text and is never checked.
            /// </summary>
            public class TonePoint
            {
                public int Frequency;
                public int StimulusIntensity;
                public bool IsMaskingOn;
                public int MaskingIntensity;
                public string Status;
                public override string ToString()
                {
                    return Frequency.ToString() + "Hz " + StimulusIntensity.ToString() + "dB"; 
                }
                //<TonePoint>
        //            <Frequency>250</Frequency>
        //            <StimulusIntensity>15</StimulusIntensity>
        //            <IsMaskingOn>false</IsMaskingOn>
        //            <MaskingIntensity>0</MaskingIntensity>
        //            <Status>Saved</Status>
        //          </TonePoint>
            }
            /// <summary>
            /// One tone curve built from its XML element, with an optional primary and secondary
            /// channel and a list of points in document order.
            /// </summary>
            public class ToneCurve
            {
                public ToneCurveID ID;
                public ChannelData PrimaryChannelData;
                public ChannelData SecondaryChannelData;
                public List<TonePoint> Points = new List<TonePoint>();
                public ToneCurve(XmlNode toneCurve)
                {
                    XmlNode idNode = toneCurve.SelectSingleNode("ID");
                    if (idNode != null)
                    {
                        ID = new ToneCurveID(idNode);
                    }
                    XmlNode primaryChannelNode = toneCurve.SelectSingleNode("PrimaryChannelData");
                    if (primaryChannelNode != null)
                    {
                        PrimaryChannelData = new ChannelData(primaryChannelNode);
                    }
                    XmlNode secondaryChannelNode = toneCurve.SelectSingleNode("SecondaryChannelData");
                    if (secondaryChannelNode != null)
                    {
                        SecondaryChannelData = new ChannelData(secondaryChannelNode);
                    }
                    XmlNode pointsNode = toneCurve.SelectSingleNode("Points");
                    if (pointsNode != null)
                    {
                        XmlNodeList pointNodes = pointsNode.SelectNodes("TonePoint");
                        foreach (XmlNode point in pointNodes)
                        {
                            XmlNode fNode = point.SelectSingleNode("Frequency");
                            XmlNode siNode = point.SelectSingleNode("StimulusIntensity");
                            XmlNode imNode = point.SelectSingleNode("IsMaskingOn");
                            XmlNode miNode = point.SelectSingleNode("MaskingIntensity");
                            XmlNode sNode = point.SelectSingleNode("Status");
                            // A point needs all five children present. Frequency, both intensities
                            // and the masking flag must also parse, or else the point is dropped
                            // without any message.
                            if (fNode != null && siNode != null && 
                                imNode != null && miNode != null && sNode != null)
                            {
                                TonePoint p = new TonePoint();
                                if( int.TryParse(fNode.InnerText, out p.Frequency) &&
                                    int.TryParse(siNode.InnerText, out p.StimulusIntensity) &&
                                    bool.TryParse(imNode.InnerText, out p.IsMaskingOn) &&
                                    int.TryParse(miNode.InnerText, out p.MaskingIntensity))
                                {
                                    p.Status = sNode.InnerText;
                                    Points.Add(p);
                                }
                            }
                        }
                    }
                }
                /// <summary>
                /// Returns "" instead of null when ID is missing, so the string comparisons in
                /// DeviceDataToAudioData simply fail to match.
                /// </summary>
                public String Earside
                {
                    get
                    {
                        if (ID == null) return "";
                        return ID.Ear;
                    }
                }
                public String ConductionTypes
                {
                    get
                    {
                        if (ID == null) return "";
                        return ID.Conduction;
                    }
                }
                public override string ToString()
                {
                    string result = "";
                    if (ID != null)
                    {
                        result = ID.Test + ", " + ID.Conduction + ", " + ID.Ear + ", ";
                    }
                    result += "Points: " + Points.Count.ToString();
                    return result;
                }
            }

        }

        /// <summary>
        /// Shared with any other code that holds the same pipe object; writes lock on this object
        /// so that whole packets go out together.
        /// </summary>
        private NamedPipeClientStream pipe = null;
        private AudioPipeData audioData = new AudioPipeData();
        /// <summary>
        /// The pipe is expected to be connected already; this class only writes to it.
        /// </summary>
        public TaltavexXml(NamedPipeClientStream _pipe)
        {
            pipe = _pipe; 
        }

        /// <summary>
        /// Handles one exported file from start to end. The backup, the send and the delete each
        /// sit in their own try block, so a failure in one is logged and the next still runs. This
        /// means the input file is deleted even when parsing or sending fails.
        /// </summary>
        public void ProcessData(String file)
        {
            Program.WriteError("File: " + file);

            String newfile;

            // backup file to current dir for test purposes.
            // not important that it succeeds
            try
            {
                // The copy goes into the folder of the running assembly and always overwrites
                // audioData.xml, so only the most recent input is kept there.
                String currDir =Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location).TrimEnd('\\');
                newfile = currDir + "\\" + "audioData.xml";
                File.Copy(file, newfile, true);
            }
            catch (Exception ex)
            {
                Program.WriteError("ProcessData, unable to save data backup: " + ex.Message);
            }
            try
            {
                // ParseXml logs its own errors and returns null instead of throwing.
                DeviceData data = ParseXml(file);  // parse the xml data

                // convert it to the type used by the pipe server for storage and transmission
                AudioPipeData convertedData = data == null ? null : data.DeviceDataToAudioData();

                //
                // Lock the pipe.
                //
                if (convertedData != null)
                {
                    // The id byte and the payload are written inside one lock, so another writer
                    // locking the same pipe object cannot insert bytes between them.
                    lock (pipe)
                    {
                        //
                        // Write out the packet id
                        //
                        pipe.WriteByte(2);
                        //
                        // Write out the pipedata
                        //
                        byte[] byFmt;
                        // convert to bytes
                        byFmt = AudioPipeData.getBytes(convertedData);
                        // write out the data
                        pipe.Write(byFmt, 0, byFmt.Length);
                    } // lock(pipe)
                }
            }
            catch (Exception ex)
            {
                // Exceptions from conversion and from pipe writes, such as a broken pipe, end up
                // here; the packet is then lost and nothing is retried.
                Program.WriteError("ProcessData exception: " + ex.Message);
 
            }

            try
            {
                // Runs whatever happened before, so a file that failed to parse or send is not
                // kept for another attempt, apart from the backup copy.
                File.Delete (file);
            }
            catch (Exception ex)
            {
                Program.WriteError("ProcessData, unable to delete file: " + ex.Message);

            }
        }
        /// <summary>
        /// Loads the file and fills a DeviceData from three optional children of the root element:
        /// DeviceData, ToneData/Curves/ToneCurve and SISIData/Curves/SISICurve. Several Curves
        /// elements are allowed and their curves are appended in document order. Returns null after
        /// logging if loading or parsing throws.
        /// </summary>
        public static DeviceData ParseXml(String file)
        {
            try
            {
                DeviceData d = new DeviceData();
                XmlDocument doc = new XmlDocument();
                // Without a resolver, the loader does not fetch external DTDs or entities named in
                // the file.
                doc.XmlResolver = null;
                doc.Load(file);

                // Only direct children of the root are searched, so these sections must sit
                // exactly one level below the root element.
                XmlNode deviceNode = doc.DocumentElement.SelectSingleNode("DeviceData");
                if (deviceNode != null)
                {
                    XmlNode nameNode = deviceNode.SelectSingleNode("Name");
                    XmlNode serialNode = deviceNode.SelectSingleNode("SerialNumber");
                    if (nameNode != null)
                    {
                        d.DeviceName = nameNode.InnerText;
                    }
                    if (serialNode != null)
                    {
                        d.DeviceSerialNumber = serialNode.InnerText;
                    }
                }
                XmlNode toneDataNode = doc.DocumentElement.SelectSingleNode("ToneData");
                if (toneDataNode != null)
                {

                    XmlNodeList listOfItems = toneDataNode.SelectNodes("Curves");

                    foreach (XmlNode curvesNode in listOfItems)
                    {
                        XmlNodeList toneCurveNodes = curvesNode.SelectNodes("ToneCurve");
                        foreach (XmlNode toneCurveNode in toneCurveNodes)
                        {
                            DeviceData.ToneCurve toneCurve = new DeviceData.ToneCurve(toneCurveNode);
                            // A ToneCurve element without an ID child is dropped, so every curve
                            // in ToneData has a non-null ID.
                            if (toneCurve.ID != null)
                            {
                                d.ToneData.Add(toneCurve);
                            }
                        }
                    }
                }
                XmlNode sisiDataNode = doc.DocumentElement.SelectSingleNode("SISIData");
                if (sisiDataNode != null)
                {

                    XmlNodeList listOfItems = sisiDataNode.SelectNodes("Curves");

                    foreach (XmlNode curvesNode in listOfItems)
                    {
                        XmlNodeList sisiCurveNodes = curvesNode.SelectNodes("SISICurve");
                        foreach (XmlNode sisiCurveNode in sisiCurveNodes)
                        {
                            DeviceData.SISICurve sisiCurve = new DeviceData.SISICurve(sisiCurveNode);
                            // As with tone curves, SISI curves without an ID are left out,
                            // although their Channel may still be null.
                            if (sisiCurve.ID != null)
                            {
                                d.SISIData.Add(sisiCurve);
                            }
                        }
                    }
                }
                    return d;
            }
            catch (Exception ex)
            {
                // Errors from a missing file, malformed XML or an empty document all land here and
                // end up as a null result.
                Program.WriteError("ParseXML exception: " + ex.Message);
            }
            return null;
        }
    }
}
