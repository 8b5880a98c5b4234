/*
 * Runs the color assessment from the view model in two ways. RunAssessment runs it once on the
 * calling thread, then turns the export, start and check controls back on whatever the outcome.
 * Circulation shows the tones one by one on a background task. Both set Stop to false first, so
 * setting Stop later can end a run. Exceptions are only logged.
 */
using System;
using System.Threading;
using Common.ImageQuality.CommonData;
using Common.Log;
using ImageQualityEngine.Collection;

namespace ImageQualityEngine.MVVM
{
    /// <summary>
    /// 色彩评估 and its demonstration, on the screen through ColorAssessment.
    /// </summary>
    public partial class ColorAssess_VM
    {
        private void RunAssessment()
        {
            try
            {
                Stop = false;
                // The lambda lets Run read Stop's current value whenever it checks, not the value
                // it has at this moment.
                new ColorAssessment().Run(ColorAss, LedColorGamutInfo?.LEDColorGamnut, SelectColourGamut?.Value as ColorGamut, () => Stop);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("ColorAssess", ex);
            }
            finally
            {
                IsClose = true;
                ExprotIsEnable = true;
                StartIsEnable = true;
                CheckIsEnable = true;
            }
        }

        /// <summary>
        /// 演示: shows the tones one after the other (each for a second) with the chosen gamut's
        /// matrix on, times rounds (0: until stopped).
        /// </summary>
        private void Circulation(int times)
        {
            var assessment = new ColorAssessment();
            Stop = false;
            DemonstrationEnable = false;
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    // When Begin fails, no tone is shown and End is not called, but the finally
                    // block still restores DemonstrationEnable.
                    if (!assessment.Begin(LedColorGamutInfo?.LEDColorGamnut, SelectColourGamut?.Value as ColorGamut))
                        return;
                    // When times is 0 or less, the rounds go on until Stop is set. For example,
                    // times 2 runs round 0 and round 1.
                    for (int round = 0; (times <= 0 || round < times) && !Stop; round++)
                    {
                        for (int i = 0; i < ColorAss.Count && !Stop; i++)
                        {
                            ColorAss[i].ProIndex = i;
                            assessment.Show(ColorAss[i].Tone);
                            Thread.Sleep(1000);
                        }
                    }
                    // End is reached after the last round or after a stop, but not after an
                    // exception.
                    assessment.End();
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("ColorAssess", ex);
                }
                finally
                {
                    // The demonstration button is enabled again only if IsChecked is set.
                    DemonstrationEnable = IsChecked;
                }
            });
        }
    }
}
