using System;
using UnityEngine;

// Старт: строит сцены, загружает Intro (или сцену из первого аргумента) и читает команды со стандартного ввода
public static class Program
{
    public static void Main(string[] args)
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Scenes.Register();
        Host.Load(args.Length > 0 ? args[0] : "Intro");
        string line;
        while ((line = Console.ReadLine()) != null)
            Host.Command(line);
    }
}
