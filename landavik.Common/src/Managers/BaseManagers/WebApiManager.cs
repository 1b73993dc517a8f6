using evsaNor.Repository.Repositories.ApiRepository;
using System.Threading.Tasks;
using evsaNor.Sync.Types;
using System.Collections.Generic;
using landavik.Common.Tools;
using evsaNor.Sync.Exceptions;
using System;
using Xamarin.Forms;
using landavik.Common.Logging;

namespace landavik.Common.Managers.BaseManagers
{
    public class WebApiManager : ApiBaseRepository
    {
        public WebApiManager() : base() { }

        /// <summary>
        /// Returning false tells the base repository that relogin did not succeed, after the UI has
        /// been told that the login data failed.
        /// </summary>
        protected override bool UserRelogin()
        {
            // Wyślij info o braku mozliwości zalogowania się (blednego loginu lub hasła)

            MessagingCenter.Send(this, LANDAVIKCommonMessages.msgLoginDataFailed);

            return false;
        }

        public async Task<T> GetDataFromApi<T>(string url, Dictionary<string, string> parameters = null)
        {
            T retData = await GetBaseDataFromApi<T>(url, parameters);

            // Failures turn into LANDAVIKApplicationException carrying the client's error message and
            // code instead of returning a default value.
            if (!this.Client.IsRequestSuccess)
            {
                throw new LANDAVIKApplicationException(this.Client.ErrorMessage, this.Client.ErrorCode);
            }

            return retData;
        } 

        public async Task<T> PostDataToApi<T>(string url, object objectToPost)
        {
            T retData = await this.PostBaseDataToApi<T>(url, objectToPost);

            if (!this.Client.IsRequestSuccess)
            {
                throw new LANDAVIKApplicationException(this.Client.ErrorMessage, this.Client.ErrorCode);
            }

            return retData;
        }

        /// <summary>
        /// This overload does not throw; callers check the returned success flag.
        /// </summary>
        public async Task<bool> PostDataToApi(string url, object objectToPost)
        {
            await this.PostBaseDataToApi<object>(url, objectToPost);

            return this.Client.IsRequestSuccess;
        }

        public async Task<bool> PutDataToApi(string url, object objectToPush)
        {
            await this.PutBaseDataToApi(url, objectToPush);

            return this.Client.IsRequestSuccess;
        }


        public async Task<T> PostDataLongTime<T>(string sApi, object data, BackgroundInfo backgroundInfo = null, int timeOut = 0)
        {
            /*
             * Uruchamia metode w API która jest dlugotrwała
             * - metoda z gory przyjmuje dane w sposob normalny, ale NIE zwraca wyniku tylko jobid.
             * - metoda odpytuje w kolejnym wywolaniu o status joba. jezeli Status = RanToCompletion pobiera prawdziwy wynik funkcji
             * - pobranie wyniku powoduje usuniecie joba z kolejki w API
             * 
             * Zalety
             * - mozna odpytywac o postep. tak samo jak w Synchronize
             * - nie ma limitu czasowego na watku wykonania funkcji w API, za to jest limit czasowy pobranai statusu joba
             *   (co jest sensowne, bo nie nalezy trzymac odpytujacego za dlugo, choc dla zywotnosci UserSession'a nie ma to znaczenia )
             * 
             * ogranicniczenie
             * - funkcja w API musi zwracac jakis obiekt typu Task<T>, ktory napiwerajac w prosty sposob IProgress<T> moze realizowac
             *   progressbar
             */

            var ret = false;
            // Stays default(T) when the job fails to start, is cancelled, is killed by the user,
            // or polling loses contact.
            var result = default(T);

            try
            {
                if (await this.PostBaseDataToApi(sApi, data, timeOut).ConfigureAwait(false))
                {
                    if (this.Client.CURRENT_JOBID != null)
                    {
                        Guid jobid = (Guid)this.Client.CURRENT_JOBID;
                        // Polling interval grows: 100 ms on the first pass, 500 ms through the
                        // ninth, then 1 s.
                        int nIterator = 0;

                        while (!ret)
                        {
                            nIterator++;
                            if (nIterator == 1)
                            {
                                // krotkie opoznienie przy pierwszym wywolaniu
                                await Task.Delay(100).ConfigureAwait(false);
                            }
                            else if (nIterator < 10)
                            {
                                await Task.Delay(500).ConfigureAwait(false);
                            }
                            else
                            {
                                await Task.Delay(1000).ConfigureAwait(false);
                            }

                            // pobierz informacje na temat wykonania joba
                            var jobContext = await this.Client.GetJobContext(jobid).ConfigureAwait(false);
                            // A lost connection ends the loop with ret false, so no result is
                            // fetched and default(T) is returned.
                            if (jobContext == null || !this.Client.IsRequestSuccess)
                            {
                                // null lub blad w komunikacji (blad w komunikacji w tym wypadku traktuje jako poprawne zakonczenie synchro) 
                                break;
                            }

                            if (jobContext.Status == TaskStatus.Canceled || jobContext.Status == TaskStatus.Faulted)
                            {
                                if (jobContext.Status == TaskStatus.Faulted)
                                {
                                    // This throw is caught below, where it sets a bad-request
                                    // error on the client, and the method still returns
                                    // default(T).
                                    throw new LANDAVIKApplicationException(jobContext.ErrMessage, jobContext.ErrCode);
                                }
                                else
                                {
                                    break;
                                }
                            }

                            if (backgroundInfo != null && backgroundInfo.IsCanceled)
                            {
                                // spytaj API czy job nie jest czasem zablokowany, jezeli nie mozna wyjsc po przerwaniu
                                // nie sprawdza wyniku przerwania
                                _ = Task.Run(() => this.Client.PutAsync<object>("KillJob/" + jobid.ToString(), null));

                                break;
                            }

                            backgroundInfo?.Progress.Invoke(jobContext.ProgressValue, jobContext.ProgressMin, jobContext.ProgressMax, "", "");

                            // The progress callback fires even on the pass that sees completion,
                            // so a final progress value is reported.
                            ret = jobContext.Status == TaskStatus.RanToCompletion;
                        }

                        if (ret)
                        {
                            result = await this.Client.GetJobResult<T>(jobid).ConfigureAwait(false);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Every exception, including a faulted job, is recorded on the client rather than
                // rethrown.
                base.Client.SetErrorBadRequest(ex);
            }
            return result;

        }


    }
}
