/*
 * Models a point-to-point move with a trapezoidal speed profile (accelerate, cruise, decelerate)
 * and answers how long the move takes and where it is at a given time. Init stores the start, peak
 * and end speeds plus acceleration and deceleration, and precomputes the full ramp distances and
 * times. GetTotalTime fits the profile to one distance and stores the phase times, which
 * GetCurrentPosFromTime then reads. For that reason GetTotalTime must run for a move before
 * positions are asked for it, and an instance holds the profile of only the last distance
 * measured.
 */
using System;

namespace ELVOVEX.Libs
{
    public class SimMove
    {
        public double[] Velocity { get; } //[0]:StartV [1]:Max_V [2]:EndV  [mm/sec]
        public double[] Acc { get; } //[0]:Acc [1]:Dec
        public bool IsInitialized = false;
        public double[] Calc_StandardDistance { get; } = new double[3];
        public double[] Calc_NeedTime { get; } = new double[3];

        public SimMove()
        {
            Velocity = new double[3];
            Acc = new double[2];
        }

        public void Init(double[] velocity, double[] acc)
        {
            if (velocity.Length != 3 || acc.Length != 2)
                throw new ArgumentException("velocity must be length 3 and acc must be length 2");

            for (int i = 0; i < velocity.Length; i++)
            {
                Velocity[i] = velocity[i];
            }

            for (int i = 0; i < acc.Length; i++)
            {
                Acc[i] = acc[i];
            }

            // Ramp distance comes from v² = v0² + 2as. With Velocity {10, 500, 10} and Acc 500,
            // the speed-up needs (250000 − 100) / 1000 = 249.9 units and (500 − 10) / 500 = 0.98
            // s. An acceleration of 0 or less gives a zero-length ramp.
            if (Acc[0] > 0)
            {
                Calc_StandardDistance[0] = ((Velocity[1] * Velocity[1]) - 
                    (Velocity[0] * Velocity[0])) / (2 * Acc[0]);

                Calc_NeedTime[0] = (Velocity[1] - Velocity[0]) / Acc[0];
            }
            else
            {
                Calc_StandardDistance[0] = 0;
                Calc_NeedTime[0] = 0;
            }

            if (Acc[1] > 0)
            {
                Calc_StandardDistance[2] = ((Velocity[1] * Velocity[1]) -
                    (Velocity[2] * Velocity[2])) / (2 * Acc[1]);

                Calc_NeedTime[2] = (Velocity[1] - Velocity[2]) / Acc[1];
            }
            else
            {
                Calc_StandardDistance[2] = 0;
                Calc_NeedTime[2] = 0;
            }

            // The cruise phase depends on the distance, so it stays zero until GetTotalTime fills
            // it.
            Calc_StandardDistance[1] = 0;
            Calc_NeedTime[1] = 0;

            IsInitialized = true;
        }

        public SimMove(double[] velocity, double[] acc): this()
        {
            Init(velocity, acc);
        }

        public double GetTotalTime(double fromPos, double toPos)
        {
            if (!IsInitialized)
                throw new InvalidOperationException("SimMove is not initialized.");

            double distance = Math.Abs(toPos - fromPos);

            double D_acc = Calc_StandardDistance[0];
            double D_dec = Calc_StandardDistance[2];

            // Long move: the surplus beyond both ramps is covered at the peak speed. Velocity
            // {200, 200, 200} has zero-length ramps, so 1000 units take 1000 / 200 = 5 s.
            if (distance > D_acc + D_dec)
            {
                Calc_StandardDistance[1] = distance - D_acc - D_dec;
                Calc_NeedTime[1] = Calc_StandardDistance[1] / Velocity[1];
            }
            else
            {
                // Short move: the peak is lowered to the speed where the two ramps meet exactly,
                // Vp² = (2s + V0²/aAcc + V2²/aDec) / (1/aAcc + 1/aDec). With {10, 500, 10}, Acc
                // 500 and 100 units this is (200 + 0.2 + 0.2) / 0.004 = 50100, so Vp ≈ 223.8, each
                // ramp covers 50 units in about 0.428 s, and the total is about 0.855 s.
                double V0 = Velocity[0];
                double V2 = Velocity[2];
                double aAcc = Acc[0];
                double aDec = Acc[1];

                double mTerm = (1.0 / aAcc) + (1.0 / aDec);

                double VmaxSq = (2.0 * distance + (V0 * V0) / aAcc + (V2 * V2) / aDec) / mTerm;

                double Vmax_mod = Math.Sqrt(VmaxSq);

                Calc_StandardDistance[0] = ((Vmax_mod * Vmax_mod) - (V0 * V0)) / (2 * aAcc);
                Calc_StandardDistance[2] = ((Vmax_mod * Vmax_mod) - (V2 * V2)) / (2 * aDec);
                Calc_StandardDistance[1] = 0;

                Calc_NeedTime[0] = (Vmax_mod - V0) / aAcc;
                Calc_NeedTime[2] = (Vmax_mod - V2) / aDec;
                Calc_NeedTime[1] = 0;

                // Velocity[1] is overwritten with the lowered peak, and GetCurrentPosFromTime
                // reads it as the cruise speed.
                Velocity[1] = Vmax_mod;
            }

            return Calc_NeedTime[0] + Calc_NeedTime[1] + Calc_NeedTime[2];
        }

        public double GetCurrentPosFromTime(double fromPos, double toPos, double time_from_start, out bool stop)
        {
            if (!IsInitialized)
                throw new InvalidOperationException("SimMove is not initialized.");

            stop = false;

            // dir is −1, 0 or +1, so the profile runs on the absolute distance and is mapped back
            // onto the axis direction. When fromPos equals toPos, every result is fromPos.
            double dir = Math.Sign(toPos - fromPos);

            double distanceCovered = 0.0;

            // Times before the start clamp to fromPos and report stop.
            if (time_from_start < 0)
            {
                stop = true;
                return fromPos;
            }

            double T_acc = Calc_NeedTime[0];
            double T_const = Calc_NeedTime[1];
            double T_dec = Calc_NeedTime[2];

            double V0 = Velocity[0];
            double Vmax = Velocity[1];

            double aAcc = Acc[0];
            double aDec = Acc[1];

            // Phases follow the stored times: s = V0·t + aAcc·t²/2 while accelerating, then linear
            // at Vmax, then Vmax·t − aDec·t²/2 while decelerating. Each phase is added to the
            // distance of the phases before it.
            if (time_from_start <= T_acc)
            {
                double t = time_from_start;
                distanceCovered = V0 * t + 0.5 * aAcc * t * t;
            }
            else if (time_from_start <= T_acc + T_const)
            {
                double d_acc = V0 * T_acc + 0.5 * aAcc * T_acc * T_acc;
                double t2 = time_from_start - T_acc;
                distanceCovered = d_acc + Vmax * t2;
            }
            else if (time_from_start <= T_acc + T_const + T_dec)
            {
                double d_acc = V0 * T_acc + 0.5 * aAcc * T_acc * T_acc;
                double d_const = Vmax * T_const;

                double t3 = time_from_start - T_acc - T_const;

                distanceCovered = d_acc + d_const + Vmax * t3 - 0.5 * aDec * t3 * t3;
            }
            else
            {
                stop = true;
                return toPos;
            }

            return fromPos + dir * distanceCovered;
        }

        public override string ToString()
        {
            // Throws before Init, like the two queries above.
            if (!IsInitialized)
                throw new InvalidOperationException("SimMove is not initialized.");

            string velocityStr = $"Velocity: Start={Velocity[0]}, Max={Velocity[1]}, End={Velocity[2]}";
            string accStr = $"Acc: Acceleration={Acc[0]}, Deceleration={Acc[1]}";
            string distanceStr = $"Calc_StandardDistance: Accel={Calc_StandardDistance[0]}, Const={Calc_StandardDistance[1]}, Decel={Calc_StandardDistance[2]}";
            string timeStr = $"Calc_NeedTime: Accel={Calc_NeedTime[0]}, Const={Calc_NeedTime[1]}, Decel={Calc_NeedTime[2]}";

            return $"{velocityStr}\n{accStr}\n{distanceStr}\n{timeStr}";
        }
    }
}
