// Replacement for MiroVel.ImageMetadata (not served): a JPEG colour component.
using System;

namespace MiroVel.ImageMetadata.Jpeg
{
    /// <summary>
    /// JPEG 颜色分量
    /// </summary>
    public class JpegComponent
    {
        private readonly int componentId;
        private readonly int samplingFactorByte;
        private readonly int quantizationTableNumber;

        public JpegComponent(int componentId, int samplingFactorByte, int quantizationTableNumber)
        {
            this.componentId = componentId;
            this.samplingFactorByte = samplingFactorByte;
            this.quantizationTableNumber = quantizationTableNumber;
        }

        public override string ToString()
        {
            return componentId + "," + samplingFactorByte + "," + quantizationTableNumber;
        }
    }
}
