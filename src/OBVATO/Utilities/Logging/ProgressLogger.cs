using System;

namespace OBVATO.Utilities.Logging
{
    /// <summary>
    /// Counts the iterations of a long job and writes its progress at Info level each time it
    /// passes one of numSteps equal steps (ten when none is given), and at the last iteration.
    /// </summary>
    public class ProgressLogger
    {
        private const int c_DefaultSteps = 10;

        private Logger m_logger;
        private long m_numberOfIterations;
        private int m_numSteps;
        private long m_current;
        private int m_lastStep;

        public ProgressLogger(Logger logger, long numberOfIterations, int numSteps = 0)
        {
            this.m_logger = logger;
            this.m_numberOfIterations = numberOfIterations;
            this.m_numSteps = numSteps > 0 ? numSteps : c_DefaultSteps;
        }

        public long Current
        {
            get { return this.m_current; }
        }

        public void PerformStep()
        {
            this.m_current++;
            if (this.m_numberOfIterations <= 0)
            {
                return;
            }
            int step = (int)(Math.Min(this.m_current, this.m_numberOfIterations) * this.m_numSteps / this.m_numberOfIterations);
            if (step > this.m_lastStep)
            {
                this.m_lastStep = step;
                this.m_logger.Info("Progress : {0} / {1} ({2}%)", this.m_current, this.m_numberOfIterations, this.m_current * 100 / this.m_numberOfIterations);
            }
        }
    }
}
