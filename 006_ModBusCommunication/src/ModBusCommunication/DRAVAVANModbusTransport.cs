/*
 * Wraps a ModBusProtocol and a ModbusFunctions helper built on it to query device status and
 * identity, read and write registers, switch firmware update mode, flash firmware blocks, release
 * mass storage, and scale orbit sample data. Most device calls run inside System.TimedLock on one
 * static lock object, so every instance of this class shares it. Many methods retry on
 * IOException, lowering a retry count and then rethrowing or returning false, but the stop test
 * differs between methods (<= 1 or <= 0, checked before or after the decrement). The orbit helpers
 * work in sequence: ScaleOrbit fills an OrbitScaled, and CalculateOrbitTriggers then reads its
 * channel arrays.
 */
using System;
using Microsoft.Win32;
using DRAVAVAN.ServerSettings;
using System.IO;
using System.ComponentModel;

namespace ModBusCommunication
{
    public class DRAVAVANModbusTransport
    {
        /// <summary>
        /// Static, so two transports on different devices still serialize against each other, not
        /// only calls on the same instance.
        /// </summary>
        static object m_LockObject = new object();       
        
        /// <summary>
        /// Built in the constructor from the same protocol object, so both layers talk to the same
        /// device.
        /// </summary>
        private ModbusFunctions m_mb_func;
        private ModBusProtocol ModBus { get; set; }

        public byte MonitorAddress { get { return ModBus.MonitorAddress; } }
         
        public IOpcTransport Transport
        {
            get { return ModBus.CommunicationDevice; }
            set { ModBus.CommunicationDevice = value; }
        }

        public bool TrueBigEndian
        {
            get { return ModBus.TrueBigEndian; }
            // Both layers are written so that the protocol and the helper decode words with the
            // same byte order; GetFirmwareInfo also reads this value when converting bytes.
            set
            {
                ModBus.TrueBigEndian = value;
                m_mb_func.TrueBigEndian = value;
            }
        }

        public ModbusFunctions Functions
        {
            get { return m_mb_func; }
        }

        public bool MonitorIsLocked
        {
            get
            {
                // Taken under the shared lock, so this read waits for any device exchange another
                // thread is holding the lock for.
                using (System.TimedLock.Lock(m_LockObject))
                {
                    return m_mb_func.MonitorIsLocked;
                }
            }
        }

        public bool IsConnected
        {
            get
            {
                // Returns false instead of throwing when no protocol or device has been set up.
                if (ModBus == null || ModBus.CommunicationDevice == null)
                    return false;

                return ModBus.CommunicationDevice.IsOpen;
            }
        }

        public string ConnectionStatus
        {
            get
            {
                if (ModBus == null)
                    return "No protocol allocated";
                
                if (ModBus.CommunicationDevice == null)
                    return "No transport allocated";

                return ModBus.CommunicationDevice.ConnectionStatus;
            }
        }

        /// <summary>
        /// Reads register word 3. The lock is released between attempts because the decrement sits
        /// outside the using block. With retries = 3, attempts run at 3, 2 and 1, and the third
        /// failure is rethrown; retries of 0 or 1 give a single attempt.
        /// </summary>
        public ushort GetGeneralStatus(int retries)
        {
            while (true)
            {
                using (System.TimedLock.Lock(m_LockObject))
                {
                    try
                    {
                        return ModBus.GetRegisterWord(3);
                    }
                    catch (IOException)
                    {
                        if (retries <= 1)
                            throw;
                    }
                }

                retries--;
            }
        }

        #region FW/MS Upgrade

        /// <summary>
        /// Same retry pattern as GetGeneralStatus: at most max(retries, 1) attempts, with the lock
        /// released between them.
        /// </summary>
        public string GetCCW(int retries)
        {
            while (true)
            {
                using (System.TimedLock.Lock(m_LockObject))
                {
                    try
                    {
                        return ModBus.GetCCW();
                    }
                    catch (IOException)
                    {
                        if (retries <= 1)
                            throw;
                    }
                }

                retries--;
            }
        }

        public void Connect()
        {
            // No null check here, unlike IsConnected; a missing protocol or device surfaces as a
            // NullReferenceException.
            ModBus.CommunicationDevice.Open();
        }

        public void Disconnect()
        {
            ModBus.CommunicationDevice.Close();
        }

        public DRAVAVANModbusTransport(ModBusProtocol modbus, bool true_big_endian)
        {
            ModBus = modbus;
            m_mb_func = new ModbusFunctions(modbus, true_big_endian);
        }

        public byte[] GetDeviceId(int retries)
        {
            // Retrying is left to ModbusFunctions.GetDeviceId; the lock is held for the whole
            // call, including every retry.
            using (System.TimedLock.Lock(m_LockObject))
            {
                return this.m_mb_func.GetDeviceId(retries);
            }
        }

        /// <summary>
        /// Unlike GetGeneralStatus, the lock is held across all attempts. The post-decrement
        /// compares the old value, so retries = 3 gives attempts at 3, 2 and 1 before rethrowing.
        /// </summary>
        public PCHID GetDeviceIdDecoded(int retries)
        {
            using (System.TimedLock.Lock(m_LockObject))
            {
                while (true)
                {
                    try
                    {
                        return ModBus.GetDeviceIdDecoded();
                    }
                    catch (IOException)
                    {
                        if (retries-- <= 1)
                            throw;
                    }
                }
            }
        }

        /// <summary>
        /// Decodes the full device id and returns only its dravavanType field, using the same retry
        /// scheme as GetDeviceIdDecoded.
        /// </summary>
        public ushort GetDravavanType(int retries)
        {
            using (System.TimedLock.Lock(m_LockObject))
            {
                while (true)
                {
                    try
                    {
                        return ModBus.GetDeviceIdDecoded().dravavanType;
                    }
                    catch (IOException)
                    {
                        if (retries-- <= 1)
                            throw;
                    }
                }
            }
        }

        public enum FWTypes
        {
            Myp = 0,
            DSP1 = 1,
        }

        /// <summary>
        /// IOException ends in false rather than a rethrow, and retries is raised to at least 3.
        /// Leaving update mode writes the device type unchanged. Entering it first runs the leave
        /// path recursively, which gets its own retry budget starting at the current count, and
        /// then writes the type's bitwise complement.
        /// </summary>
        public bool ChangeUpdateMode(bool toUpdate, bool oldVersion, ushort dravavan_type, int retries)
        {
            retries = Math.Max(retries, 3);

            using (System.TimedLock.Lock(m_LockObject))
            {
                while (true)
                {
                    try
                    {
                        if (!toUpdate)
                        {
                            this.ModBus.SetMonitorFWState(oldVersion, 0, 0, dravavan_type);
                            return true;
                        }

                        // If the leave-update write fails after its retries, the method stops here
                        // and the complemented write is never sent.
                        if (!ChangeUpdateMode(false, oldVersion, dravavan_type, retries))
                            return false;

                        // XOR with 0xFFFF flips all 16 bits; for example, type 0x0005 is sent as
                        // 0xFFFA.
                        ModBus.SetMonitorFWState(oldVersion, 0, 0, (UInt16)(dravavan_type ^ 0xFFFF));
                        return true;
                    }
                    catch (IOException)
                    {
                        if (retries-- <= 1)
                            return false;
                    }
                }
            }
        }

        /// <summary>
        /// Sends one firmware block, holding the lock across all attempts, and rethrows after
        /// max(retries, 1) failed attempts.
        /// </summary>
        public void FlashFWBlock(bool oldVersion, byte descr, byte subIndex, ushort segment, ushort chtNo, ushort chtVersion, byte[] data, int retries)
        {
            using (System.TimedLock.Lock(m_LockObject))
            {
                while (true)
                {
                    try
                    {
                        ModBus.FlashFWBlock(oldVersion, descr, subIndex, segment, chtNo, chtVersion, data);
                        return;
                    }
                    catch (IOException)
                    {
                        if (retries-- <= 1)
                            throw;
                    }
                }
            }
        }


        /// <summary>
        /// length counts bytes and is halved into a register count, so an odd length drops its last
        /// byte (5 bytes reads 2 registers). With the &lt;= 0 test, retries = 2 gives three
        /// attempts. The timestamp from the read is discarded.
        /// </summary>
        public byte[] ReadRegistersBLOB(int startAddress, int length, int retries)
        {
            while (true)
            {
                DateTime ts;
                try
                {
                    using (System.TimedLock.Lock(m_LockObject))
                    {
                        return ModBus.GetRegister(startAddress, length / 2, out ts);
                    }
                }
                catch (IOException)
                {
                    if (retries-- <= 0)
                        throw;
                }
            }
        }

        public void ReadRegisters(ModBusRegister[] registers, int retries)
        {
            // A null or empty array returns before the lock is taken, so nothing is sent.
            if (registers == null || registers.Length == 0)
                return;

            using (System.TimedLock.Lock(m_LockObject))
            {
                this.m_mb_func.ReadRegisters(registers, retries, null);
            }
        }

        public FWInfo GetFirmwareInfo(FWTypes target, int retries)
        {
            byte[] fw_type = null;
            while (fw_type == null)
            {
                try
                {
                    // The shared lock is taken again for each attempt. With retries <= 0
                    // the first failure is rethrown, so the total number of attempts is retries +
                    // 1.
                    using (System.TimedLock.Lock(m_LockObject))
                    {
                        fw_type = ModBus.GetDeviceFWInfo((byte)target);
                    }
                }
                catch (IOException)
                {
                    if (retries-- <= 0)
                        throw;
                }
            }

            // Converts the raw bytes into FWInfo using the current TrueBigEndian setting.
            FWInfo res = ((FWInfo)ModBusProtocol.ConvertBinary(fw_type, typeof(FWInfo), 0, fw_type.Length, 0, TrueBigEndian));
            // Swaps each adjacent pair of characters in sw_descr, so "BADC" becomes "ABCD". The
            // Length - 1 bound keeps ii + 1 in range and leaves a trailing odd character in place.
            for (int ii = 0; ii < res.sw_descr.Length - 1; ii += 2)
            {
                char tmp = res.sw_descr[ii];
                res.sw_descr[ii] = res.sw_descr[ii + 1];
                res.sw_descr[ii + 1] = tmp;
            }
            return res;
        }

        public void WriteRegistersBLOB(int startAddress, int length, byte[] data, int retries)
        {
            using (System.TimedLock.Lock(m_LockObject))
            {
                // Retrying and splitting of the write are left to ModbusFunctions; the lock is
                // held for the whole call.
                m_mb_func.WriteRegistersBLOB(startAddress, length, data, retries);
            }
        }

        public void WriteRegisters(ModBusRegister[] registers, int retries, ProgressChangedEventHandler status_change = null)
        {
            if (registers == null || registers.Length == 0)
                return;

            using (System.TimedLock.Lock(m_LockObject))
            {
                // status_change is passed through unchanged and may be null.
                m_mb_func.WriteRegisters(registers, retries, status_change);
            }
        }
        #endregion
        #region Mass Storage
        public void MassStorageRelease(string storage, short part_no)
        {
            using (System.TimedLock.Lock(m_LockObject))
            {
                DateTime ts;
                // storage must match a MassStorageStorage member name exactly; otherwise
                // Enum.Parse throws ArgumentException while the lock is held. The returned data
                // and timestamp are discarded.
                ModBus.GetMassStorage(
                        (MassStorageStorage)Enum.Parse(typeof(MassStorageStorage), storage),
                        MassStorageCommand.ReleaseLast, part_no,
                        out ts);
            }
        }
        #endregion
        #region Orbit
        /// <summary>
        /// A struct, so ScaleOrbit fills it through out and CalculateOrbitTriggers updates the
        /// caller's copy through ref.
        /// </summary>
        public struct OrbitScaled
        {
            public float[] ProbeAngles;

            public float SpeedRPM;
            public float AbsMax;

            public float[] SampleBeforeTrigger;

            public float[] Ch1Samples;
            public float[] Ch2Samples;
            public float[] Ch3Samples;
            public float[] Ch4Samples;

            public float[] TriggersX;
            public float[] TriggersY;

            public float SampleAfterTrigTime;
            public float SampleBeforeTrigTime;
        }

        /// <summary>
        /// Samples holds four consecutive blocks of NoOffValidSamples values, one per channel. With
        /// 100 valid samples, channel 2 takes indices 100–199 and channel 4 takes 300–399.
        /// </summary>
        public void ScaleOrbit(OrbitStruct orbit, out OrbitScaled scaled_orbit)
        {
            scaled_orbit = new OrbitScaled();
            scaled_orbit.Ch1Samples = new float[orbit.NoOffValidSamples];
            scaled_orbit.Ch2Samples = new float[orbit.NoOffValidSamples];
            scaled_orbit.Ch3Samples = new float[orbit.NoOffValidSamples];
            scaled_orbit.Ch4Samples = new float[orbit.NoOffValidSamples];

            Array.Copy(orbit.Samples, 0, scaled_orbit.Ch1Samples, 0, orbit.NoOffValidSamples);
            Array.Copy(orbit.Samples, orbit.NoOffValidSamples, scaled_orbit.Ch2Samples, 0, orbit.NoOffValidSamples);
            Array.Copy(orbit.Samples, orbit.NoOffValidSamples * 2, scaled_orbit.Ch3Samples, 0, orbit.NoOffValidSamples);
            Array.Copy(orbit.Samples, orbit.NoOffValidSamples * 3, scaled_orbit.Ch4Samples, 0, orbit.NoOffValidSamples);

            // Converts the tick counts to seconds per revolution. For example, 2 ticks of 50 ms
            // and 0 ticks of 2 µs give 0.1 s, so SpeedRPM is 600; a zero period gives -1.
            float sec_per_round = CalculateTicTime(orbit.rpmtic_50ms, orbit.rpmtic_2us);
            scaled_orbit.SpeedRPM = sec_per_round != 0 ? 1.0f / sec_per_round * 60.0f : -1;

            scaled_orbit.ProbeAngles = new float[orbit.probe_angles_10.Length];
            for (int i = 0; i < scaled_orbit.ProbeAngles.Length; i++)
            {
                // Angles come in tenths of a degree, so 905 becomes 90.5.
                scaled_orbit.ProbeAngles[i] = ((float)orbit.probe_angles_10[i]) / 10.0f;
            }

            scaled_orbit.SampleBeforeTrigger = new float[orbit.SampleBeforeTrigger.Length];
            for (int i = 0; i < scaled_orbit.SampleBeforeTrigger.Length; i++)
            {
                // Each pre-trigger value uses the scaling factor at its own index, so
                // SamplingFactor needs at least as many entries as SampleBeforeTrigger.
                scaled_orbit.SampleBeforeTrigger[i] = (float)orbit.SampleBeforeTrigger[i] * orbit.SamplingFactor[i];
            }

            // Every channel sample is multiplied by -1 as well as by its channel's factor.
            int minus = -1;
            // tmin and tmax track all four channels together. If there are no valid samples, they
            // keep their start values, and AbsMax becomes Single.MaxValue.
            float tmin = Single.MaxValue;
            float tmax = Single.MinValue;

            for (int i = 0; i < scaled_orbit.Ch1Samples.Length; i++)
            {
                scaled_orbit.Ch1Samples[i] = minus * (float)scaled_orbit.Ch1Samples[i] * orbit.SamplingFactor[0];

                tmin = Math.Min(tmin, scaled_orbit.Ch1Samples[i]);
                tmax = Math.Max(tmax, scaled_orbit.Ch1Samples[i]);
            }
            for (int i = 0; i < scaled_orbit.Ch2Samples.Length; i++)
            {
                scaled_orbit.Ch2Samples[i] = minus * (float)scaled_orbit.Ch2Samples[i] * orbit.SamplingFactor[1];

                tmin = Math.Min(tmin, scaled_orbit.Ch2Samples[i]);
                tmax = Math.Max(tmax, scaled_orbit.Ch2Samples[i]);
            }
            for (int i = 0; i < scaled_orbit.Ch3Samples.Length; i++)
            {
                scaled_orbit.Ch3Samples[i] = minus * (float)scaled_orbit.Ch3Samples[i] * orbit.SamplingFactor[2];

                tmin = Math.Min(tmin, scaled_orbit.Ch3Samples[i]);
                tmax = Math.Max(tmax, scaled_orbit.Ch3Samples[i]);
            }
            for (int i = 0; i < scaled_orbit.Ch4Samples.Length; i++)
            {
                scaled_orbit.Ch4Samples[i] = minus * (float)scaled_orbit.Ch4Samples[i] * orbit.SamplingFactor[3];

                tmin = Math.Min(tmin, scaled_orbit.Ch4Samples[i]);
                tmax = Math.Max(tmax, scaled_orbit.Ch4Samples[i]);
            }

            // The largest magnitude on either side of zero; with tmin = -3 and tmax = 2, AbsMax is
            // 3.
            scaled_orbit.AbsMax = Math.Max(Math.Abs(tmin), Math.Abs(tmax));
        }

        private void RotateXY(float correct_rads, float tx, float ty, out float tx_rot, out float ty_rot)
        {
            // Converts to polar form, adds correct_rads to the angle, and converts back.
            var length = Math.Sqrt(tx * tx + ty * ty);
            if (length != 0)
            {
                // Asin only returns angles from -π/2 to π/2, so the branches below rebuild the
                // full angle from the signs of tx and ty; for example, tx = -1 and ty = 0 gives π.
                var alpha = Math.Asin(ty / length);

                if (ty >= 0)
                {
                    if (tx >= 0)
                        alpha += correct_rads;
                    else
                        alpha = Math.PI - alpha + correct_rads;
                }
                else
                {
                    if (tx >= 0)
                        alpha = 2 * Math.PI + alpha + correct_rads;
                    else
                        alpha = Math.PI - alpha + correct_rads;
                }

                tx_rot = (float)(Math.Cos(alpha) * length);
                ty_rot = (float)(Math.Sin(alpha) * length);
            }
            else
            {
                // A zero-length vector returns (0, 0), which avoids dividing by zero in ty /
                // length.
                tx_rot = ty_rot = 0;
            }
        }

        /* Calculates linear functions based on two points ((x1,y1);(x2,y2)) (alpha, beta are in linear func. y = alfa * x + beta) */
        private void CalculateLinearFit(float x1, float y1, float x2, float y2, out float alpha, out float beta)
        {
            // Equal x values give slope 0, so the line is flat at y1.
            if (x1 != x2)
                alpha = (y2 - y1) / (x2 - x1);
            else
                alpha = 0;

            beta = y1 - alpha * x1;
        }

        // _50ms DRAVAVAN Tics, _2us DRAVAVAN Tics
        private float CalculateTicTime(ushort _50ms, ushort _2us)
        {
            // _50ms counts 50 ms units and _2us counts 2 µs units; (1, 500) gives 0.05 + 0.001 =
            // 0.051 s.
            return (float)((1.0 / 20.0) * (double)_50ms + (2.0 / 1000000.0) * (double)_2us);
        }

        /// <summary>
        /// Depends on ScaleOrbit having run first: it reads element 0 of each channel array and the
        /// first four SampleBeforeTrigger values, so an empty channel throws
        /// IndexOutOfRangeException.
        /// </summary>
        public void CalculateOrbitTriggers(OrbitStruct orbit, ref OrbitScaled scaled_orbit)
        {
            // The first sample's time after the trigger is taken from s1tic_2us alone.
            scaled_orbit.SampleAfterTrigTime = CalculateTicTime(0, orbit.s1tic_2us);
            // The pre-trigger sample lies one sample period earlier; at 1000 Hz that is 1 ms
            // before.
            scaled_orbit.SampleBeforeTrigTime = scaled_orbit.SampleAfterTrigTime - (1.0f / orbit.SamplingFrequency);
            scaled_orbit.TriggersX = new float[4];
            scaled_orbit.TriggersY = new float[4];

            for (int i = 0; i < 4; i++)
            {
                float f1 = (i == 0 ? scaled_orbit.Ch1Samples[0] :
                            (i == 1 ? scaled_orbit.Ch2Samples[0] :
                             (i == 2 ? scaled_orbit.Ch3Samples[0] :
                              (i == 3 ? scaled_orbit.Ch4Samples[0] : 0))));
                // SampleBeforeTrigger must have at least four entries for this index.
                float f2 = scaled_orbit.SampleBeforeTrigger[i];

                float alpha, beta;
                // Fits a line through (after time, first sample) and (before time, pre-trigger
                // sample). With times 0.0004 and -0.0006 and values 2 and 1, the slope is 1000 and
                // the offset is 1.6.
                CalculateLinearFit(scaled_orbit.SampleAfterTrigTime, f1, scaled_orbit.SampleBeforeTrigTime, f2,
                                    out alpha, out beta);

                scaled_orbit.TriggersX[i] = (float)(0);
                // Evaluating the line at time 0 leaves only beta, the value at the trigger
                // instant; TriggersX is always 0.
                scaled_orbit.TriggersY[i] = alpha * 0 + beta;
            }
        }

        #endregion

    }
}
