/*
 * Low-level SDA and I2C operations that detectors use to send probe commands and read identifier
 * replies.
 */
namespace DORRAVEL.Comms.AutoDetect
{
    public interface IDetectionInterface
    {
        void PrepareForDetection();

        void TimingSDA();

        byte[] ReadSDA(byte[] preambleToSend, int numBytesToRead);

        byte[] WriteSDA(byte[] dataToWrite);

        byte[] ReadI2C(int numBytesToRead);

        void WriteI2C(byte[] bytesToWrite);
    }
}
