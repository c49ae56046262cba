using System;
using System.Text;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;
using System.Security.Cryptography;
using System.Diagnostics;
#if !UNITY_WP8 && !UNITY_WP8_1
#endif

public class ArrayHelper
{
    public static void ShuffleAry<T>(T[] array)
    {
        System.Random ThreadLocalSystemRandom = new System.Random(Guid.NewGuid().GetHashCode());

        //셔플 : n회 반복하며 두 인덱스를 랜덤하게 지정해서  스왑
        int rand;
        T swap;
        for (int i = 0; i < array.Length; i++)
        {
            rand = ThreadLocalSystemRandom.Next(array.Length);

            swap = array[rand];
            array[rand] = array[i];
            array[i] = swap;
        }
    }

    //배열에 주어진 ratio 비율로 index를 반환
    public static int RandomRatioIndex(float[] ratioAry)
    {

        float sum = 0f;
        int length = ratioAry.Length;

        float[] rangeAry = new float[length];

        for (int i = 0; i < length; i++)
        {

            sum += ratioAry[i];
            rangeAry[i] = sum;

        }

        float rnd = UnityEngine.Random.Range(0f, sum);

        for (int i = 0; i < length; i++)
        {

            if (rnd <= rangeAry[i])
            {

                return i;

            }

        }

        return -1;

    }
	
	//배열을 일부 slice
    public static T[] SliceAry<T>(T[] ary, int start, int end)
    {
        if (start >= end)
            return new T[0];

        if (end > ary.Length)
            end = ary.Length;

        int sliceCnt = end - start;
        T[] newArray = new T[sliceCnt];
        for (int i = 0; i < sliceCnt; i++)
        {	
            newArray[i] = (T)(ary[i + start]);	
        }

        return newArray;
    }
	
	//Array of Type 1,2,3... 형태로 toString한다
    public static string ToString<T>(T[] ary, string s = ", ")
    {
        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < ary.Length; i++)
        {
            sb.Append(ary[i].ToString() + ((i < ary.Length - 1) ? s : string.Empty));

        }

        return sb.ToString();
    }
}
