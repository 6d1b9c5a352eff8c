/*
 * Synthesizes a ten-second mono test tone in Start and plays it on a looping AudioSource added at
 * runtime. The sample buffer datas is a triangle envelope with a linear fade-in, multiplied by a
 * low-amplitude square wave. OnAudioRead describes a streaming variant that reads the same buffer
 * through the shared position counter, which OnAudioSetPosition overwrites.
 */
using System.IO;
using UnityEngine;

/*
 * Audio 기능 테스트용 Script 
 */
public class AudioTest : MonoBehaviour
{
    //프리로드 한 리소스 담아 둘 클립 객체
    //다른 방법으로 로드해도 상관은 없음
    AudioClip test;

    //오디오 소스 컴포넌트 처리용
    AudioSource s;

    int sampleRate;
    int position;
    float[] datas;
    float frequency = 440f;

    // Use this for initialization
	void Start ()
    {
        sampleRate = AudioSettings.outputSampleRate;
        Debug.LogWarning(sampleRate);

        Debug.Log(Mathf.Sign( -10f));
        Debug.Log(Mathf.Sign(10f));

        datas = new float[441000];
        for(int i = 0; i < datas.Length; ++i)
        {
            // i / 22050 % 2 ramps from 0 to 2 over every 44100 samples, and the fold below turns
            // it into a 0→1→0 triangle; e.g. i = 33075 gives 1.5, folded to 0.5.
            datas[i] = (float)i / 22050 % 2;
            if( 1 <= datas[i])
            {
                datas[i] = 2 - datas[i];
            }

            float volume = (float)i / (float)datas.Length;
            datas[i] *= volume;

            {
                float velocity = 2 * Mathf.PI * frequency * i / sampleRate;
                // sin·cos oscillates at twice the frequency, so its sign gives a ±0.05 square wave
                // at 2 × frequency.
                datas[i] *= Mathf.Sign(Mathf.Sin(velocity) * Mathf.Cos(velocity)) * 0.05f;
            }
        }
        
        test = AudioClip.Create("fake_sfx.pcm", 441000, 1, 44100, false, false);
        Debug.LogWarning(test);

        s = gameObject.AddComponent<AudioSource>();
        s.clip = test;

        test.SetData(datas, 0);
        s.volume = 1;
        s.loop = true;
        s.Play();
    }
	
	// Update is called once per frame
	void Update ()
    {
	}

    void OnAudioRead(float[] data)
    {
        for (int i = 0; i < data.Length; ++i)
        {
            data[i] = Mathf.Sign(Mathf.Sin(2 * Mathf.PI * frequency * position / sampleRate)) * 0.5f;
            data[i] *= datas[position];

            ++position;
        }

        Debug.Log("" + data.Length + ", " + position);
    }

    void OnAudioSetPosition(int newPosition)
    {
        position = newPosition;
    }
}
