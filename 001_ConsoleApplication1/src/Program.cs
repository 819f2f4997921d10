/*
 * Loads a phone directory from input.txt into the static tel array, then times two scans of it for
 * numbers that fit key: first a sequential pass, then a parallel pass chosen by PA. When PA is 1
 * or 2, M dedicated threads each take a contiguous block of entries. When PA is 3 or 4, M
 * thread-pool items each take every M-th entry. All input is read before either scan starts, and
 * the workers only read the shared array and settings. The timings go to output.txt and the
 * console, and WR then appends every matching entry.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
namespace ConsoleApplication1
{
    /// <summary>
    /// Holds one directory entry: phone T, surname FAM and S, which keeps only the first letter of
    /// whatever is assigned to it.
    /// </summary>
    struct TEL
    {
        public void SetS(string ns, string nt, string nfam)
        {
            this.s = this.fam.Substring(0, 1);
            this.t = nt;
            this.fam = nfam;

        }
        private string s;
        public string S
        {
            get { return s; }
            // Substring(0, 1) throws on an empty string, so every value given to S must have at
            // least one character.
            set { s = value.Substring(0, 1); }
        }
        private string t;
        public string T
        {
            get { return t; }
            set { t = value; }
        }
        private string fam;
        public string FAM
        {
            get { return fam; }
            set { fam = value; }
        }

    }

    class Program
    {
        /// <summary>
        /// PA, N, M and PT come from the first four input lines. PT is the sleep in milliseconds
        /// after each entry checked, so a scan of N entries takes at least N times PT; for example,
        /// N = 100 and PT = 10 gives at least one second sequentially.
        /// </summary>
        public static int PA = 0;
        public static int N = 0;
        public static int M = 0;
        public static int PT = 0;
        static StreamReader file_i = new StreamReader("input.txt");
        /// <summary>
        /// In the parallel searches each '?' matches any character. SearchSequential and WR instead
        /// treat as a wildcard whatever character starts maska. Every phone is indexed against key
        /// up to the phone's own length, so key must be at least that long.
        /// </summary>
        public static string key = "891????????";
        public static TEL[] tel;
        public static string maska;
        static Semaphore sema;
        static CountdownEvent cde;
        static CancellationTokenSource cts = new CancellationTokenSource();
        static void Main(string[] args)
        {
            string d = file_i.ReadLine();
            PA = int.Parse(d);
            d = file_i.ReadLine();
            N = int.Parse(d);
            d = file_i.ReadLine();
            M = int.Parse(d);
            d = file_i.ReadLine();
            PT = int.Parse(d);
            d = file_i.ReadLine();
            maska = d;
            // After the five header lines, each entry takes two lines, phone then surname.
            // tel[i].T writes straight into the array slot because an array element of struct type
            // is a variable, not a copy.
            tel = new TEL[N];
            for (int i = 0; i < N; i++)
            {
                d = file_i.ReadLine();
                tel[i].T = d;
                d = file_i.ReadLine();
                tel[i].FAM = d;
                // The surname is also handed to S, which stores only its first letter.
                tel[i].S = d;
            }

            file_i.Close();


            
            // The sequential baseline T1 covers only SearchSequential, after loading has finished.
            Stopwatch timeT1 = Stopwatch.StartNew();
            SearchSequential();
            timeT1.Stop();


            Stopwatch timeTP = Stopwatch.StartNew();
            

           
            if (PA == 1)
            {
                // The semaphore is created with M free slots for the M threads started below.
                sema = new Semaphore(M, M);
                Thread[] array = new Thread[M];
                for (int i = 0; i < M; i++)
                {
                    array[i] = new Thread(SearchBlock);
                    array[i].Start(i);
                }
                // Joining every thread before stopping timeTP makes TP span the slowest block. For
                // a PA other than 1 to 4, timeTP is never stopped, and TP reports the time up to
                // the moment it is printed.
                for (int i = 0; i < M; i++) array[i].Join();
                timeTP.Stop();
            }

            if (PA == 2)
            {
                sema = new Semaphore(M, M);
                Thread[] array = new Thread[M];
                for (int i = 0; i < M; i++)
                {
                    array[i] = new Thread(SearchBlock);
                    array[i].Start(i);
                }
                for (int i = 0; i < M; i++) array[i].Join();
                timeTP.Stop();
            }

      

            if (PA == 3)
            {
                // The countdown starts at M and each queued item signals once, so Wait returns
                // only after all M items have finished.
                cde = new CountdownEvent(M);


                for (int g = 0; g < M; g++)
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(SearchInterleaved), g);
                }

                cde.Wait();
                timeTP.Stop();
            }
            if (PA == 4)
            {
                cde = new CountdownEvent(M);


                for (int g = 0; g < M; g++)
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(SearchInterleavedToFirstMatch), g);
                }

                cde.Wait();
                timeTP.Stop();
            }

            
            // Opening without append truncates output.txt, so each run starts the file afresh. The
            // later writers, including WR, reopen it with append set to true.
            StreamWriter strim = new StreamWriter("output.txt");
            strim.WriteLine($"T1 = {timeT1.Elapsed}");
            Console.WriteLine($"T1 = {timeT1.Elapsed}");
            strim.Close();
            strim = new StreamWriter("output.txt",true);
            strim.WriteLine($"TP = {timeTP.Elapsed}");
            Console.WriteLine($"TP = {timeTP.Elapsed}");
            strim.WriteLine($"PA = {PA}");
            Console.WriteLine($"PA = {PA}");
            strim.Close();
            WR();
        }

        static void SearchInterleavedToFirstMatch(object P)
        {
            // Worker P checks entries P, P+M, P+2M and so on. With M = 3, worker 1 takes 1, 4, 7,
            // and the loop stops early if cts is cancelled.
            for (int g = (int)P; g < N; g += M)
            {
                if (cts.Token.IsCancellationRequested)
                {
                    break;
                }
                string str = tel[g].T;
                int k = 0;
                for (int i = 0; i < tel[g].T.Length; i++)
                {
                    if (key[i] == '?')
                    {
                        k++;
                    }
                    else
                    {
                        if (str[i] == key[i])
                        {
                            k++;
                        }
                        else
                            break;
                    }
                }
                // A full match ends this worker's share at the first hit, but the signal below
                // still runs.
                if (k == tel[g].T.Length)
                {
                    break;
                }
                Thread.Sleep(PT);
            }
            cde.Signal();
        }









        internal static void SearchBlock(object P)
        {
            sema.WaitOne();
            int i = (int)P;
            // Each thread takes N / M consecutive entries starting at i * kol, and the last thread
            // also takes the N % M left over. With N = 10 and M = 3, thread 0 checks 0 to 2,
            // thread 1 checks 3 to 5, and thread 2 checks 6 to 9.
            int kol = N / M;
            int start = i * kol;
            int finish = start + kol;
            if (i == M - 1)
            {
                if (i < N)
                {
                    finish = N;
                }
            }
            for (; start < finish; start++)
            {
                string str = tel[start].T;
                int k = 0;
                // k counts matched positions and the loop breaks on the first mismatch, so k
                // equals the phone length only when every position either fits a wildcard or
                // equals key.
                for (int i1 = 0; i1 < tel[start].T.Length; i1++)
                {
                    if (key[i1] == '?')
                    {
                        k++;
                    }
                    else
                    {

                        if (str[i1] == key[i1])
                        {
                            k++;
                        }
                        else
                            break;
                    }
                }
                if (k == tel[start].T.Length)
                {
                    
                }
                Thread.Sleep(PT);
            }
            // Release returns the slot taken by WaitOne at the start of this method.
            sema.Release();
        }


        


        internal static void SearchBlockAlt(object P)
        {
            sema.WaitOne();
            int i = (int)P;
            int kol = N / M;
            int start = i * kol;
            int finish = start + kol;
            if (i == M)
            {
                if (i < N)
                {
                    start = i;
                    finish = N;
                }
            }
            for (; start < finish; start++)
            {
                string str = tel[start].T;
                int k = 0;
                for (int i1 = 0; i1 < tel[start].T.Length; i1++)
                {
                    if (key[i1] == '?')
                    {
                        k++;
                    }
                    else
                    {

                        if (str[i1] == key[i1])
                        {
                            k++;
                        }
                        else
                            break;
                    }
                }
                if (k == tel[start].T.Length)
                {
                   
                }
                Thread.Sleep(PT);
            }
            sema.Release();
        }



        internal static void SearchInterleaved(object P)
        {
            // The same stride split as SearchInterleavedToFirstMatch: worker P visits P, P+M, P+2M
            // and so on, so M workers cover each index below N exactly once without sharing any
            // entry.
            for (int i = (int)P; i < N; i += M)
            {
                if (cts.Token.IsCancellationRequested)
                {
                    break;
                }
                string str = tel[i].T;
                int k = 0;
                for (int i1 = 0; i1 < tel[i].T.Length; i1++)
                {
                    if (key[i1] == '?')
                    {
                        k++;
                    }
                    else
                    {
                        if (str[i1] == key[i1])
                        {
                            k++;
                        }
                        else
                            break;
                    }
                }
                if (k == tel[i].T.Length)
                {
                   
                }
                Thread.Sleep(PT);
            }
            // Each work item must signal exactly once, otherwise cde.Wait in Main would block
            // forever.
            cde.Signal();
        }




        /// <summary>
        /// Checks every entry in order on the calling thread, sleeping PT after each one, to give
        /// the baseline time.
        /// </summary>
        public static void SearchSequential()
        {
            for (int i = 0; i < N; i++)
            {
                int k = 0;
                string str = tel[i].T;
                for (int i1 = 0; i1 < tel[i].T.Length; i1++)
                {
                    // Here a wildcard position is one where key holds the first character of
                    // maska, read from the fifth input line.
                    if (key[i1] == maska[0])
                    {
                        k++;
                    }
                    else
                    {
                        if (str[i1] == key[i1])
                        {
                            k++;
                        }
                        else
                            break;
                    }
                }
                if (k == tel[i].T.Length)
                {
                }
                Thread.Sleep(PT);
            }
        }


        /// <summary>
        /// Repeats the sequential match, using maska's first character as the wildcard, and appends
        /// each hit to output.txt after the timing lines.
        /// </summary>
        public static void WR()
        {
            StreamWriter streamWriter = new StreamWriter("output.txt",true);
            for (int i = 0; i < N; i++)
            {

                int k = 0;
                string str = tel[i].T;
                for (int i1 = 0; i1 < tel[i].T.Length; i1++)
                {
                    if (key[i1] == maska[0])
                    {
                        k++;
                    }
                    else
                    {
                        if (str[i1] == key[i1])
                        {
                            k++;
                        }
                        else
                            break;
                    }
                }
                if (k == tel[i].T.Length)
                {
                    // Writes the phone and the full surname (FAM, not the single letter in S) to
                    // both the file and the console.
                    streamWriter.WriteLine("Телефон: " + tel[i].T + " Фамилия: " + tel[i].FAM);
                    Console.WriteLine("Телефон: " + tel[i].T + " Фамилия: " + tel[i].FAM);
                }
                Thread.Sleep(PT);
            }
            // Closing flushes the buffered lines; without it the matches might not reach
            // output.txt.
            streamWriter.Close();
        }
      
    }








}
