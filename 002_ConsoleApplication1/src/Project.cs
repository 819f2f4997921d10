/*
 * Reads jobs from input.txt, each as an arrival tick and a run length, and simulates one of two
 * schedulers over them: a single pass in ascending arrival order, or a time-sliced queue. Main
 * fills the static RES array and counters, truncates output.txt, times START with a stopwatch, and
 * appends the elapsed milliseconds and the policy number. START copies RES into Res_proc working
 * records and hands them to LCFS or RR according to PA. Both schedulers write the execution order,
 * each job's wait and turnaround, and the average wait to the console, and also to output.txt by
 * reopening it in append mode each time. Every helper reads the shared static NR as the job count.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace ConsoleApplication1
{
    //структура с переменными ресурсов
    internal struct RES
    {
        //записываем основные переменные 
        private int wt;
        private int rt;
        private String r;

        /// <summary>
        /// Holds the job's arrival tick; START copies it into vremya_nach, which every scheduler
        /// sorts by and measures waits against.
        /// </summary>
        public int WT
        {
            set
            {
                wt = value;
            }
            get
            {
                return wt;
            }
        }

        /// <summary>
        /// Run length in ticks, copied by START into vremya_busta.
        /// </summary>
        public int RT
        {
            set
            {
                rt = value;
            }
            get
            {
                return rt;
            }
        }

        /// <summary>
        /// Display name, built in Main as the word Ресурс plus the job's one-based input position.
        /// </summary>
        public String R
        {
            set
            {
                r = value;
            }
            get
            {
                return r;
            }
        }
    }
    
    /// <summary>
    /// Working record for one job; the schedulers fill its timing fields in place, and because it
    /// is a struct, copies held in RR's queue must be written back to the array to keep their
    /// changes.
    /// </summary>
    public struct Res_proc
    {
        //ншап записываем переменные, которые будем использовать в работе
        public String name; //имя ресурса
        public int vremya_nach; //время начала ресурса
        public int vremya_busta; //время работы ресурса
        /// <summary>
        /// Filled as run length plus wait by both schedulers.
        /// </summary>
        public int vremya_povtor; //время повтора
        public int vremya_kon; //время конца
        public int vremya_ozhid; //время ожидание
        /// <summary>
        /// Only LCFS sets this: the tick the job starts, taken as the previous job's start plus
        /// that job's run length, or the job's own arrival if that is later.
        /// </summary>
        public int vremya_rabot; //время работы
        /// <summary>
        /// RR starts it at vremya_busta and lowers it by QT for each slice that does not finish the
        /// job.
        /// </summary>
        public int vremya_ostatok; //остаток времени ресурса
        /// <summary>
        /// RR stores the job's position in input order here before sorting; it labels the execution
        /// order and finds the sorted slot a finished turn is written back to.
        /// </summary>
        public int nomer; //номер ресурса
    } 

    internal class Program
    {
        //записываем наши входные данные
        public static int PA = 0;
        /// <summary>
        /// Job count; every loop over jobs uses it rather than array lengths, so it must match what
        /// Main read.
        /// </summary>
        public static int NR = 0;
        /// <summary>
        /// Slice length for RR; LCFS ignores it.
        /// </summary>
        public static int QT = 0;
        public static int NP = 0;
        /// <summary>
        /// Opened when Program is first used and closed by Main after the last job line, so the
        /// input is read in that one pass only.
        /// </summary>
        private static StreamReader file_i = new StreamReader("input.txt");

        //для работы с ресурсами
        public static RES[] RESURSE; //количество ресурсов
        /// <summary>
        /// Input is one integer per line: policy number, slice length, job count, then the arrival
        /// and run length for each job in turn; int.Parse throws on a blank or non-numeric line,
        /// and a file that ends early makes ReadLine return null, which int.Parse rejects.
        /// </summary>
        private static void Main(string[] args)
        {
            //записываем - LCFS или Round Robin
            string buf = file_i.ReadLine();
            PA = int.Parse(buf);

            //время квандования для выполнения ресурса 
            buf = file_i.ReadLine();
            QT = int.Parse(buf);

            //записываем количество ресурсов
            buf = file_i.ReadLine();
            NR = int.Parse(buf);

            //массив структур
            RESURSE = new RES[NR];

            for (int i = 0; i < NR; i++)
            {
                //записываем входное данные
                buf = file_i.ReadLine();
                RESURSE[i].WT = int.Parse(buf); //время ожидания
                buf = file_i.ReadLine();
                RESURSE[i].RT = int.Parse(buf); //  время выполнения
                RESURSE[i].R = "Ресурс" + (i + 1).ToString(); //имя ресурса
            }
            file_i.Close();

            Console.WriteLine("Ресурс\t\tВремя ожидания\t\tВремя работы");
            for (int i = 0; i < NR; i++)
            {
                Console.WriteLine($"Ресурс{i + 1}\t\t{RESURSE[i].WT}\t\t\t{RESURSE[i].RT}"); //выводим информацию ресурсов
            }
            Console.Write("\n");

            // The stopwatch covers only the scheduling and its printing, not the input parsing or
            // the first table.
            Stopwatch sw = Stopwatch.StartNew(); //запуск таймера

            // Creating and closing the writer truncates output.txt, so each run starts with an
            // empty file before the scheduler methods append to it.
            StreamWriter file_o = new StreamWriter("output.txt"); //создание выходного файла
            file_o.Close();

            START();

            sw.Stop(); // окончание работы таймера
                       
            // Reopened in append mode so the timing lines land after everything the schedulers
            // wrote.
            file_o = new StreamWriter("output.txt", true); //записываем вывод в файл из метода START
            file_o.WriteLine($"T = {sw.ElapsedMilliseconds}"); //выводим работу таймера
            Console.WriteLine($"T = {sw.ElapsedMilliseconds}мс"); //выводим работу таймера в мс
            file_o.WriteLine($"PA = {PA}");
            Console.WriteLine($"PA = {PA}");
            file_o.Close();
        }

        /// <summary>
        /// Builds a fresh working array so the schedulers can sort and change records without
        /// touching Program.RESURSE; the local array has NR slots, and at least 100. Only PA values
        /// 1 and 2 run a scheduler; any other value leaves output.txt holding only the lines Main
        /// adds.
        /// </summary>
        private static void START()
        {
            //описываем необходимое количество потоков для работы
            Thread[] Potoki = new Thread[NP];

            //массив структур
            Res_proc[] RESURSE = new Res_proc[Math.Max(NR, 100)];

            // Inside this method the plain name RESURSE means the local array, so the static input
            // array is reached as Program.RESURSE.
            for (int i = 0; i < NR; i++)
            {
                //записываем информацию о ресурсе из RESURSE в RESURSE.Res_proc
                RESURSE[i].name = Program.RESURSE[i].R;
                RESURSE[i].vremya_nach = Program.RESURSE[i].WT;
                RESURSE[i].vremya_busta = Program.RESURSE[i].RT;
            }

            //если у приложения номиер 1, то мы работаем по алгоритму LCFS
            if (PA == 1)
                LCFS(RESURSE);

            //если у приложения метод 2, то мы работаем по алгоритму Round Robin
            if (PA == 2)
                RR(RESURSE);            

        }

        //перестановка для алгоритма LCFS
        private static void swap<T>(ref T a, ref T b)
        {
            //меняем ресурсы местами
            var t = a;
            a = b;
            b = t;
        }

        /// <summary>
        /// Exchange sort of the first NR records by ascending arrival tick: pass i compares slot i
        /// with every later slot and swaps when the later one arrives earlier, so after pass i slot
        /// i holds the earliest remaining arrival. Example: arrivals 5, 0, 3 become 0, 5, 3 after
        /// comparing slots 0 and 1, then 0, 3, 5.
        /// </summary>
        private static void org_time(Res_proc[] org)
        {
            //сорииуем время прихода ресурсов
            for (int i = 0; i < NR - 1; i++)
            {
                for (int j = i + 1; j < NR; j++)
                {
                    if (org[i].vremya_nach > org[j].vremya_nach)
                    {
                        swap<Res_proc>(ref org[i], ref org[j]);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the jobs once each, in ascending arrival order, and derives start, wait and
        /// turnaround from that order. Example: arrivals 0 and 2 with runs 3 and 4 give the second
        /// job a start of 0+3=3, a wait of 3-2=1 and a turnaround of 4+1=5; with arrival 5 instead
        /// it starts at 5 and waits 0.
        /// </summary>
        private static void LCFS(Res_proc[] org)
        {
            org_time(org);

            org[0].vremya_rabot = org[0].vremya_nach; //присваиваем первоначальной работе начало работы
            org[0].vremya_ozhid = 0; //присваиваем ожидание нулю ресурсу

            for (int i = 1; i < NR; i++)
            {
                //ресурс i будет работать после ресурса i-1, но не раньше своего прихода
                org[i].vremya_rabot = Math.Max(org[i - 1].vremya_rabot + org[i - 1].vremya_busta, org[i].vremya_nach); 
                org[i].vremya_ozhid = org[i].vremya_rabot - org[i].vremya_nach; //время ожидания ресурса i 
            }

            //присваиваем ресурсу его время повтора
            for (int i = 0; i < NR; i++)
                org[i].vremya_povtor = org[i].vremya_busta + org[i].vremya_ozhid;
            
            StreamWriter file_o = new StreamWriter("output.txt", true);
            Console.Write("Порядок выполнения процессов\n");
            file_o.Write("Порядок выполнения процессов\n");
            file_o.Close();
            // The header writer is closed first because porjadok opens its own writer on
            // output.txt.
            porjadok(org);

            file_o = new StreamWriter("output.txt", true);
            Console.Write("\n");
            file_o.Write("\n");
            Console.WriteLine("Ресурс\t\tВремя ожидания выполения\tВремя выполнения");
            file_o.WriteLine("Ресурс\t\tВремя ожидания выполения\tВремя выполнения");


            for (int i = 0; i < NR; i++)
            {
                Console.WriteLine($"{org[i].name}\t\t\t{org[i].vremya_ozhid}\t\t\t\t{org[i].vremya_povtor}");
                file_o.Write($"{org[i].name}\t\t\t\t{org[i].vremya_ozhid}\t\t\t\t\t\t\t{org[i].vremya_povtor}\n");
            }
            // sred is called once per output; with NR equal to 0 it returns NaN, since the sum is
            // a double divided by zero.
            Console.Write($"Среднее время ожидания: {sred(org)}\n");
            file_o.Write($"Среднее время ожидания: {sred(org)}\n");
            file_o.Close();
        }

        /// <summary>
        /// Prints each job's start tick, vremya_rabot as LCFS set it, in array order, while the
        /// counter vipolneno is advanced by each job's run length. Example: arrivals 0, 1, 9 with
        /// runs 1, 3, 2 print starts 0, 1 and 9, and the total printed is 6.
        /// </summary>
        private static void porjadok(Res_proc[] dp)
        {
            StreamWriter file_o = new StreamWriter("output.txt", true);
            Random rnd = new Random();
            int vipolneno = 0; //количество выполнения процессов
            int i;

            int kol_tick = 0; //количество тиков
            int kol_vse_tick = 0; //общее количество тиков

            
            for (i = 0; i < NR; i++)
            {
                
                string st;
                if (dp[i].vremya_busta == 1) //время работы на одном ресурсе
                {
                    st = $"{dp[i].name}->{dp[i].vremya_rabot}";
                    Console.WriteLine(st);
                    file_o.WriteLine(st);
                    vipolneno++;
                }
                else
                {
                    kol_tick = dp[i].vremya_busta; // количество тиков в ресурсе равно его работе
                    st = $"{dp[i].name}->{dp[i].vremya_rabot}";
                    Console.WriteLine(st);
                    file_o.WriteLine(st);
                    vipolneno++; 
                    kol_tick--;

                    // Both branches advance the counter by one tick, so together with the
                    // increment above the counter moves by exactly the run length.
                    while (kol_tick != 0)
                    {
                        if (kol_tick == 1)
                        {
                            vipolneno++;
                            kol_tick--;
                        }
                        else
                        {
                            vipolneno++;
                            kol_tick--;
                        }
                        kol_vse_tick = vipolneno;
                    }
                }
                // Set again after each job so the total also covers jobs of length 1, which skip
                // the inner loop.
                kol_vse_tick = vipolneno;
            }

            Console.Write($"Полное время выполнения процессов: {kol_vse_tick}\n");
            file_o.Write($"Полное время выполнения процессов: {kol_vse_tick}\n");
            file_o.Close();
        }

        /// <summary>
        /// Arithmetic mean of the wait field over the first NR records.
        /// </summary>
        private static double sred(Res_proc[] ot) //среднее время
        {
            double sr = 0;
            for (int i = 0; i < NR; i++)
            {
                sr += ot[i].vremya_ozhid;
            }
            return sr/ NR;
        }

        /// <summary>
        /// Scans forward from tek and returns the first index whose arrival is strictly later than
        /// that of tek, or -1 if there is none. On the arrival-sorted array this is the first job
        /// of the next arrival group, and jobs tied with tek are skipped.
        /// </summary>
        public static int sled_poces(Res_proc[] sl, int tek)
        {
            //нахождение следующего ресурса
            for (int i = tek + 1; i < NR; i++)
            {
                if (sl[i].vremya_nach > sl[tek].vremya_nach)
                    return i;
            }
            return -1;
        }


        /// <summary>
        /// Sum of all run lengths; RR prints it as the total run time.
        /// </summary>
        private static int all_time(Res_proc[] all)
        {
            //общее время ресурсов
            int x = 0;
            for (int i = 0; i < NR; i++)
                x += all[i].vremya_busta;
            return x;
        }

        /// <summary>
        /// Simulates time slicing with a queue of record copies: curtick is the clock, i is the
        /// index of the last job admitted in sorted order, and each turn runs the front job for at
        /// most QT ticks. Each turn's start tick is used as an index into xod1 and xod2, which have
        /// 10000 entries, so the clock must stay below that.
        /// </summary>
        private static void RR(Res_proc[] rr)
        {
            int kol_all_tick = 0; //количество всех тиков
            Random rnd = new Random();
            int[] xod1 = new int[10000]; //массив 1
            int[] xod2 = new int[10000]; //массив 2
            int i;

            double sr_vozh = 0; //среднее время ожидания
            double sr_pav = 0; //среднее время ответа

            //заполняем массив ресурсов
            for (i = 0; i < NR; i++)
            {
                rr[i].nomer = i;
                rr[i].vremya_ostatok = rr[i].vremya_busta;
            }

            //сортируем массив
            org_time(rr);

            i = 0;
            int curtick;
            int tek_nomer = -1;
            rr[i].vremya_ozhid = 0;
            // The clock starts at the earliest arrival, not at zero, so idle time before it is not
            // counted.
            curtick = rr[i].vremya_nach;
            int sled_resurz = sled_poces(rr, i);
            LinkedList<Res_proc> rrTime = new LinkedList<Res_proc>();
            // The earliest job and every job tied with it are queued before the first turn, and i
            // moves to the last of them.
            rrTime.AddLast(rr[i]);

            //заполнение ресурсов, которые имеют первоначальное время
            for (int j1 = i + 1; j1 < NR; j1++)
            {
                if (rr[j1].vremya_nach == rr[i].vremya_nach)
                {
                    rrTime.AddLast(rr[j1]);
                    i = j1;
                }
            }

            String buf = " ";
            Console.Write("\n");

            //работа массива
            while (rrTime.Count() != 0)
            {
                Res_proc curr = rrTime.First();
                // A job admitted before its arrival tick does not start before it.
                curtick = Math.Max(curtick, curr.vremya_nach);
                tek_nomer = curr.nomer;
                buf += (tek_nomer + 1).ToString() + "->";
                // xod2 marks the tick as a turn start and xod1 keeps the one-based job number for
                // it; the printing loop later keeps only ticks where xod2 equals the index.
                xod1[curtick] = tek_nomer + 1;
                xod2[curtick] = curtick;
                rrTime.RemoveFirst();
                // Recomputed each turn from i, so it always looks past the last job admitted.
                sled_resurz = sled_poces(rr, i);
                if (sled_resurz != -1)
                {
                    //если оставшееся время меньше либо равно квадованию, то делаем ресурс 
                    if (curr.vremya_ostatok <= QT)
                    {
                        curtick += curr.vremya_ostatok;
                        // The wait is the completion tick minus run length minus arrival, the
                        // ticks the job spent queued.
                        curr.vremya_ozhid = curtick - curr.vremya_busta - curr.vremya_nach;
                        curr.vremya_povtor = curr.vremya_busta + curr.vremya_ozhid;
                        // Finishing a job admits the next job in sorted order and the jobs tied
                        // with it once they have arrived, or at once when no other job waits.
                        if (rr[i + 1].vremya_nach <= curtick || rrTime.Count() == 0)
                        {
                            i++;
                            if (i >= NR)
                                break;
                            rrTime.AddLast(rr[i]);
                            while (i + 1 < NR && rr[i + 1].vremya_nach == rr[i].vremya_nach)
                                rrTime.AddLast(rr[++i]);
                        }
                    }
                    else
                    {
                        curtick += QT;
                        curr.vremya_ostatok -= QT;
                        // When the next arrival lands exactly at the slice end, jobs not yet
                        // admitted that arrived earlier are queued first, then the job just
                        // preempted, then the new arrival and any jobs tied with it, and i moves to
                        // the last one added.
                        if(rr[sled_resurz].vremya_nach == curtick) //добавляем ресурсы в очередь относительно квандования
                        {
                            for (int j2 = i + 1; j2 < NR; j2++)
                            {
                                if (curtick > rr[j2].vremya_nach && j2 != sled_resurz)
                                {
                                    rrTime.AddLast(rr[j2]);
                                    i = j2;
                                }
                            }
                            rrTime.AddLast(curr);
                            rrTime.AddLast(rr[sled_resurz]);
                            i = sled_resurz;
                            for(int j3=sled_resurz + 1; j3<NR; j3++)
                            {
                                if (rr[j3].vremya_nach == rr[sled_resurz].vremya_nach)
                                {
                                    rrTime.AddLast(rr[j3]);
                                    i = j3;
                                }
                            }
                        }
                        else
                        {
                            // When later jobs have already arrived by the slice end, all of them
                            // from sled_resurz onward go ahead of the preempted job, which goes to
                            // the back of the queue in either case.
                            if (rr[sled_resurz].vremya_nach < curtick)
                            {
                                rrTime.AddLast(rr[sled_resurz]);
                                i = sled_resurz;
                                for (int j4 = sled_resurz + 1; j4 < NR; j4++)
                                {
                                    if (rr[j4].vremya_nach < curtick)
                                    {
                                        rrTime.AddLast(rr[j4]);
                                        i = j4;
                                    }
                                }
                            }
                            rrTime.AddLast(curr);
                        }
                    }
                }

                else
                {
                    // With nothing left to arrive, the job either finishes within this slice or
                    // goes to the back of the queue.
                    if (curr.vremya_ostatok <= QT)
                    {
                        curtick += curr.vremya_ostatok;
                        // Example: arrival 0, run 3, QT 2: the first slice ends at 2 with 1 tick
                        // left, the next ends at 3, so the wait is 3-3-0=0 and the turnaround is
                        // 3.
                        curr.vremya_ozhid = curtick - curr.vremya_busta - curr.vremya_nach;
                        curr.vremya_povtor = curr.vremya_busta + curr.vremya_ozhid;
                    }
                    else
                    {
                        curtick += QT;
                        curr.vremya_ostatok -= QT;
                        rrTime.AddLast(curr);
                    }
                }
                // curr is a copy taken from the list, so its updated times are stored back into rr
                // at the sorted slot whose nomer field matches.
                rr[Array.FindIndex(rr, 0, NR, r => r.nomer == tek_nomer)] = curr;
            }

            //суммируем средние время ожидания ресурсов
            for (i = 0; i < NR; i++)
            {
                sr_vozh += rr[i].vremya_ozhid;
                sr_pav += rr[i].vremya_povtor;
            }

            kol_all_tick = all_time(rr); //писываем общее количество тактов из метода all_time
            
            StreamWriter file_o = new StreamWriter("output.txt", true);
            Console.Write("Порядок выполнения процессов\n");
            file_o.Write("Порядок выполнения процессов\n");
            // The scan runs from the earliest arrival to the end of the last turn, idle ticks
            // included; the total printed is the run length sum from all_time.
            for (i = rr[0].vremya_nach; i <= curtick; i++)
            {
                if (xod2[i] == i)
                {
                    String st = $"Ресурс{xod1[i]}->{i}";
                    Console.WriteLine(st);
                    file_o.WriteLine(st);
                }
            }
            Console.Write($"Полное время выполнения процессов: {kol_all_tick}\n"); //выводим полное время выполнения процесса
            file_o.Write($"Полное время выполнения процессов: {kol_all_tick}\n");
            file_o.Close();


            file_o = new StreamWriter("output.txt", true);
            Console.Write("\n");
            file_o.Write("\n");
            Console.WriteLine("Ресурс\t\tВремя ожидания выполения\tВремя выполнения");
            file_o.WriteLine("Ресурс\t\tВремя ожидания выполения\tВремя выполнения");


            for (i = 0; i < NR; i++)
            {
                Console.WriteLine($"{rr[i].name}\t\t\t{rr[i].vremya_ozhid}\t\t\t\t{rr[i].vremya_povtor}");
                file_o.Write($"{rr[i].name}\t\t\t\t{rr[i].vremya_ozhid}\t\t\t\t\t\t\t{rr[i].vremya_povtor}\n");
            }
            // The wait values come from rr after the write-backs made during the loop.
            Console.Write($"Среднее время ожидания: {sred(rr)}\n"); //выводим среднее время выполнения
            file_o.Write($"Среднее время ожидания: {sred(rr)}\n");
            file_o.Close();
        }

    }
}
